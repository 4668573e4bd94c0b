/*
 * Builds the HUD card for one FindableSet. It picks a layout preset by the number of objects in
 * the set, clones each object's visual into that preset's matching slot at a scale that fits, and
 * turns on a marker when an object is found. A click on the card is resolved to the nearest slot,
 * and LevelInterface scrolls to it and shows its hint. Init must run first, because every other
 * method reads _set and _currentSettings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _Project._Scripts.Core;
using _Project._Scripts.Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace _Project._Scripts.Gameplay.UI
{
    /// <summary>
    /// A layout preset for one object count. ContentTransforms and IsFoundMarkers are indexed in
    /// the order of the set's FindableObjects.
    /// </summary>
    [Serializable]
    public class SetUiSettings
    {
        public LayoutElement LayoutElement;
        public List<RectTransform> ContentTransforms;
        public List<GameObject> IsFoundMarkers;
        public GameObject StarMarker;
    }

    [Serializable]
    public class IntToSetUiSettings : UnitySerializedDictionary<int, SetUiSettings>
    {
    }

    public class SetUi : MonoBehaviour, IPointerClickHandler, IUiMaterialSetter
    {
        /// <summary>
        /// The key is the number of objects in the set.
        /// </summary>
        public IntToSetUiSettings ObjectsCountToSettings;
        
        private FindableSet _set;

        public FindableSet Set => _set;

        private LayoutElement _layoutElement;

        private LevelInterface _levelInterface;
        private SetUiSettings _currentSettings;

        public void Init(FindableSet set, LevelInterface levelInterface)
        {
            _levelInterface = levelInterface;
            
            int objectsCount = set.FindableObjects.Count;
            // For a count with no preset, the error is logged and _set and _currentSettings stay
            // unassigned.
            if (!ObjectsCountToSettings.ContainsKey(objectsCount))
            {
                Debug.LogError("Invalid objects number in set " + set.name);
                return;
            }

            _set = set;
            _set.OnSetCompleted.AddListener(OnSetCompleted);

            _currentSettings = ObjectsCountToSettings[objectsCount];
            _currentSettings.LayoutElement.gameObject.SetActive(true);
            // Forcing a canvas update gives the preset slots laid-out rect sizes before they are
            // read below.
            Canvas.ForceUpdateCanvases();
            
            LevelController lc = FindObjectOfType<LevelController>();
            // The star is shown only when this set is one of the level's required sets.
            bool isCompletionRequired = lc.CompletionRequirements.RequiredSets.Count > 0 &&
                                        lc.CompletionRequirements.RequiredSets.Contains(set);
            _currentSettings.StarMarker.SetActive(isCompletionRequired);

            _layoutElement = GetComponent<LayoutElement>();
            _layoutElement.minWidth = _currentSettings.LayoutElement.minWidth;
            _layoutElement.preferredWidth = _currentSettings.LayoutElement.preferredWidth;
            RectTransform rt = _layoutElement.GetComponent<RectTransform>();
            // The preferred width is also written to sizeDelta, so the card has its width at once.
            rt.sizeDelta = new Vector2(_currentSettings.LayoutElement.preferredWidth, rt.sizeDelta.y);

            int contentTransformIndex = 0;
            foreach (FindableObject findableObject in set.FindableObjects)
            {
                // A per-iteration copy keeps each listener tied to its own index instead of the
                // shared counter.
                int findableIndex = contentTransformIndex;
                findableObject.OnFindableFound
                    .AddListener(foundObject => OnObjectFound(findableIndex));
                
                RectTransform contentTransform = _currentSettings.ContentTransforms[contentTransformIndex];
                contentTransformIndex++;
                GameObject content = LevelInterface.PrepareContentClone(findableObject.gameObject,
                    findableObject.UiAnimationState);
                content.gameObject.SetActive(true);
                Collider2D[] colliders = content.GetComponentsInChildren<Collider2D>();
                // The first collider is enabled only to read its bounds. All colliders are
                // disabled again at the end of the iteration.
                colliders.First().enabled = true;
                
                Bounds contentBounds = colliders.First().bounds;
                Vector3 findableScale = findableObject.transform.lossyScale;

                Rect slotRect = contentTransform.GetComponent<RectTransform>().rect;
                float slotYScale = slotRect.height / contentBounds.size.y;
                float slotXScale = slotRect.width / contentBounds.size.x;
                
                float worldXScale = Mathf.Abs(_levelInterface.ContentScale * findableScale.x);
                float worldYScale = Mathf.Abs(_levelInterface.ContentScale * findableScale.y);

                float finalXScale = Mathf.Min(slotXScale, worldXScale);
                float finalYScale = Mathf.Min(slotYScale, worldYScale);
                // The scale is the smallest of the slot fit and the world scale. For example, a
                // 100x50 slot with 20x20 bounds gives 5 and 2.5, ContentScale 3 with object scale
                // 1 gives 3, so the result is 2.5. Using one factor for both axes keeps the aspect
                // ratio.
                float finalScale = Mathf.Min(finalXScale, finalYScale);

                content.transform.SetParent(contentTransform);
                content.transform.localPosition = new Vector2(findableObject.UiOffsetX, findableObject.UiOffsetY);
                // The absolute values taken above are signed again here, so a mirrored object
                // stays mirrored in the card.
                content.transform.localScale = new Vector3(
                    finalScale * Mathf.Sign(findableScale.x),
                    finalScale * Mathf.Sign(findableScale.y), 1f) * findableObject.UiScaleMultiplier;
                content.transform.rotation = findableObject.transform.rotation;

                colliders.ToList().ForEach(c => c.enabled = false);
            }
        }

        public RectTransform GetContentTransformByFindableIndex(int index)
        {
            return _currentSettings.ContentTransforms[index];
        }

        public List<RectTransform> GetAllContentTransforms()
        {
            return _currentSettings.ContentTransforms;
        }
        
        private void OnSetCompleted()
        {
        }
        
        private void OnObjectFound(int index)
        {
            _currentSettings.IsFoundMarkers[index].SetActive(true);
            _levelInterface.ScrollFindablesTo(_currentSettings.ContentTransforms[index]);
        }

        public void SimulateFindableClick(int findableIndex)
        {
            FindableObject findableObject = _set.FindableObjects[findableIndex];
            _levelInterface.ScrollFindablesTo(_currentSettings.ContentTransforms[findableIndex]);
            _levelInterface.ShowHint(findableObject.HintMessage);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // The click is converted into the local space of the first slot's parent and compared
            // with each slot's localPosition, so the slots are expected to share that parent.
            Camera cam = GetComponentInParent<Canvas>().worldCamera;
            RectTransform parentRt = _currentSettings.ContentTransforms[0].parent.GetComponent<RectTransform>();
            RectTransform closestRt = null;
            float minDistance = Mathf.Infinity;

            for (var i = 0; i < _currentSettings.ContentTransforms.Count; i++)
            {
                RectTransform rt = _currentSettings.ContentTransforms[i];
                RectTransformUtility.ScreenPointToLocalPointInRectangle(parentRt, eventData.position, cam, out Vector2 localPos);
                float distance = Vector2.Distance(localPos, rt.localPosition);
                if (distance < minDistance)
                {
                    minDistance = distance;
                    closestRt = rt;
                }
            }
            
            // The list index equals the object's index in the set, because Init filled the slots
            // in set order.
            int findableIndex = _currentSettings.ContentTransforms.IndexOf(closestRt);
            FindableObject findableObject = _set.FindableObjects[findableIndex];
            
            _levelInterface.ScrollFindablesTo(_currentSettings.ContentTransforms[findableIndex]);
            _levelInterface.ShowHint(findableObject.HintMessage);

            // With cheats enabled, Shift-click also moves the camera instantly to the object.
            if (GameManager.Instance.Config.CheatsEnabled && GameManager.Instance.Input.ShiftPressed)
            {
                FindObjectOfType<CameraControlsModule>().MoveInstantlyTo(findableObject.transform.position);
            }
        }

        public void SetMaterial(ColorSchemeData colorScheme)
        {
            var imageComponents = GetComponentsInChildren<Image>(true);
            foreach (Image image in imageComponents)
            {
                // The object named StarMarker is skipped, so it keeps its own material.
                if (image.gameObject.name == "StarMarker")
                {
                    continue;
                }
                
                image.material = colorScheme.Material;
            }
        }
    }
}
