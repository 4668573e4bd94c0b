/*
 * Opens links with Application.OpenURL: either any URL passed in or the two links set in the
 * inspector.
 */
using UnityEngine;

namespace _Project._Scripts.Gameplay.UI
{
    public class SocialMediaHelper : MonoBehaviour
    {
        public string WishListUrl;
        public string TwitterUrl;
        
        public void OpenUrl(string url) => Application.OpenURL(url);

        public void OpenWishList() => Application.OpenURL(WishListUrl);
        
        public void OpenTwitter() => Application.OpenURL(TwitterUrl); 
        
    }
}
