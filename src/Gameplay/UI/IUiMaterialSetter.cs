/*
 * Contract for UI elements that apply their material settings from a ColorSchemeData.
 */
namespace _Project._Scripts.Gameplay.UI
{
  public interface IUiMaterialSetter
  {
    public void SetMaterial(ColorSchemeData colorScheme);
  }
}
