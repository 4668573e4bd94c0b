/*
 * Rebuilds a credits list under this object from the configured sections: each section becomes a
 * child container with a vertical layout holding one header line and one line per author, all made
 * from prefabs.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace _Project._Scripts.Gameplay.UI
{
    public class AuthorsList : MonoBehaviour
    {
        public List<AuthorsSection> Sections = new List<AuthorsSection>();
        public GameObject HeaderLinePrefab;
        public GameObject AuthorLinePrefab;

        private void GenerateAuthorsList()
        {
            // Children are destroyed from the last index down so the remaining indices stay valid.
            for (var i = transform.childCount - 1; i >= 0; i--)
                DestroyImmediate(transform.GetChild(i).gameObject);

            foreach (var section in Sections)
            {
                var header = new GameObject(section.HeaderKey);
                header.transform.SetParent(transform);

                var layout = header.AddComponent<VerticalLayoutGroup>();
                layout.childAlignment = TextAnchor.UpperCenter;
                layout.childForceExpandHeight = false;
                layout.childForceExpandWidth = false;
                layout.spacing = 1f;

                var height = 1f +
                             HeaderLinePrefab.GetComponent<RectTransform>().sizeDelta.y +
                             section.Authors.Count * AuthorLinePrefab.GetComponent<RectTransform>().sizeDelta.y +
                             layout.spacing * (section.Authors.Count + 1);
                layout.GetComponent<RectTransform>().sizeDelta = new Vector2(100, height);

                var line = Instantiate(HeaderLinePrefab, header.transform);
                line.name = section.HeaderKey;
                // Each string is both the initial text and the Localize term of its line.
                line.GetComponent<TextMeshPro>().text = section.HeaderKey;
                line.GetComponent<Localize>().Term = section.HeaderKey;

                foreach (var author in section.Authors)
                {
                    var authLine = Instantiate(AuthorLinePrefab, header.transform);
                    authLine.name = author;
                    authLine.GetComponent<TextMeshPro>().text = author;
                    authLine.GetComponent<Localize>().Term = author;
                }
            }
        }
    }

    [Serializable]
    public class AuthorsSection
    {
        public string HeaderKey;
        public List<string> Authors;
    }
}
