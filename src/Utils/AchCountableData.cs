/*
 * Enumerates countable achievement data, with NoCount as the zero default value.
 */
namespace _Project._Scripts.Utils
{
  public enum AchCountableData
  {
    NoCount,
    FoodClicked,
    MonitorsClicked,
    PeopleClicked
  }
}
