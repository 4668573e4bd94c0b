/*
 * Rolls the credits: it starts the Timeline on the director and, for as long as that director
 * reports Playing, moves the authors list upward by ScrollSpeed units per second. For example, a
 * speed of 50 at 60 frames per second moves the list about 0.83 per frame. When playback stops, it
 * switches to the MainMenu scene.
 */
using System.Collections;
using PathCreation;
using UnityEngine;
using UnityEngine.Playables;
using _Project._Scripts.Core;


namespace _Project._Scripts.Gameplay.UI
{
    public class AuthorsSceneController : MonoBehaviour
    {
        public Transform AuthorsListTransform;
        public float ScrollSpeed;
        public PlayableDirector Director;

        private void Awake()
        {
            // The coroutine is started from Awake, so the credits begin as soon as the object
            // loads, without waiting for Start.
            StartCoroutine(AuthorsSceneCoroutine());
        }

        private IEnumerator AuthorsSceneCoroutine()
        {
            Director.Play();
            while(Director.state == PlayState.Playing)
            {
                var offset = ScrollSpeed * Time.deltaTime;
                AuthorsListTransform.localPosition += new Vector3(0f, offset, 0f);
                yield return null;
            }
            GameManager.Instance.SceneService.SwitchScene("MainMenu", true);
        }
    }
}
