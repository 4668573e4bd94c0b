/*
 * Runs the profile-selection window: a fixed set of slots filled from the saved profile names, one
 * selected slot, and sub-windows for naming a new profile, confirming a deletion and showing
 * errors. Start connects every listener. Opening the window and finishing a deletion both refresh
 * the slots and select the current profile again. All changes go through GameManager's
 * ProfileService. A failed change logs an error and opens the error window with localized text.
 * The number of slots limits how many profiles can be created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _Project._Scripts.Core;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace _Project._Scripts.Gameplay.UI
{
    public class ProfilesWindowController : MonoBehaviour
    {
        public ModalWindow Window;

        public Button NewProfileButton;
        public Button DeleteProfileButton;
        public Button ConfirmSelectionButton;
        public Button CloseButton;

        public ModalWindow ProfileNameInputWindow;
        public Button ProfileNameInputConfirmButton;
        public Button ProfileNameInputCancelButton;

        public ModalWindow ConfirmProfileDeleteWindow;
        public Button ConfirmDeleteProfileButton;

        public List<ProfileSlotUi> ProfileSlots;
        public TMP_InputField ProfileNameInput;

        public ModalWindow ProfileErrorWindow;

        public GameObject ProfileCreationTooltip;

        private GameManager _gm;

        /// <summary>
        /// Set by SetSelectedProfileSlot and read when a deletion is confirmed.
        /// </summary>
        private ProfileSlotUi _selectedSlot;

        private void Start()
        {
            // _gm must be assigned before UpdateProfilesList and SelectCurrentProfileSlot, because
            // both read the profile service.
            _gm = GameManager.Instance;
            
            UpdateProfilesList();
            SelectCurrentProfileSlot();
            
            foreach (ProfileSlotUi profileSlotUi in ProfileSlots)
            {
                // Each foreach iteration has its own profileSlotUi variable, so each button
                // selects its own slot.
                profileSlotUi.Button.onClick.AddListener(() => SetSelectedProfileSlot(profileSlotUi));
            }
            
            Window.OnOpen.AddListener(OnModalOpen);

            ProfileNameInput.onValueChanged.AddListener(ValidateProfileNameInput);
            
            CloseButton.onClick.AddListener(Window.Close);
            ConfirmSelectionButton.onClick.AddListener(OnConfirmSelectionClick);
            NewProfileButton.onClick.AddListener(OnNewProfileButtonClick);
            ProfileNameInputConfirmButton.onClick.AddListener(OnProfileNameInputConfirm);
            ProfileNameInputCancelButton.onClick.AddListener(OnProfileNameInputCancel);
            DeleteProfileButton.onClick.AddListener(OnDeleteProfileClick);
            ConfirmDeleteProfileButton.onClick.AddListener(OnConfirmDeleteProfileClick);
        }

        private void Update()
        {
            // Pressing Enter confirms only while the name window is open and the name passes the
            // same check that enables the confirm button.
            if (ProfileNameInputWindow.IsOpened 
                && _gm.ProfileService.ValidateProfileName(ProfileNameInput.text) 
                && _gm.Input.EnterPressed)
            {
                OnProfileNameInputConfirm();
            }
        }

        private void OnConfirmDeleteProfileClick()
        {
            ConfirmProfileDeleteWindow.Close();

            string profileNameToDelete = _selectedSlot.ProfileName;
            // When the active profile is deleted, the code first switches to another profile. The
            // slot being deleted is the selected one, so the first unselected slot is used
            // instead. If the switch fails, nothing is deleted.
            if (profileNameToDelete == _gm.ProfileService.CurrentProfile.Name)
            {
                ProfileSlotUi firstUnselectedSlot = ProfileSlots.First(s => !s.IsSelected);
                if (!_gm.ProfileService.ChangeProfile(firstUnselectedSlot.ProfileName))
                {
                    Debug.LogError($"Error occured while trying to change profile to '{firstUnselectedSlot}'");
                    ProfileErrorWindow.SetMainText(LocalizationManager.GetTranslation("error-delete-profile", true));
                    ProfileErrorWindow.Open();
                    return;
                }
            }

            // After the deletion the list is refreshed, and the current profile, which may have
            // changed, is selected again.
            _gm.ProfileService.DeleteProfile(profileNameToDelete);
            UpdateProfilesList();
            SelectCurrentProfileSlot();
        }

        private void SelectCurrentProfileSlot()
        {
            // The match uses the shown text. If no slot matches, Find returns null and
            // SetSelectedProfileSlot clears every selection.
            ProfileSlotUi slot = ProfileSlots.Find(s => s.Text.text == _gm.ProfileService.CurrentProfile.Name);
            SetSelectedProfileSlot(slot);
        }

        private void OnDeleteProfileClick()
        {
            ConfirmProfileDeleteWindow.Open();
        }

        private void ValidateProfileNameInput(string profileName)
        {
            ProfileNameInputConfirmButton.interactable =
                _gm.ProfileService.ValidateProfileName(profileName);
            // The tooltip appears only when something other than whitespace is typed and rejected,
            // so a blank field shows no error.
            ProfileCreationTooltip.SetActive(profileName.Trim().Length > 0 &&
                                             !ProfileNameInputConfirmButton.interactable);
        }

        private void OnProfileNameInputCancel()
        {
            ProfileNameInputWindow.Close();
        }

        private void OnProfileNameInputConfirm()
        {
            string profileName = ProfileNameInput.text;
            bool profileCreated = _gm.ProfileService.CreateProfile(profileName);
            // The input window closes whether or not creation succeeds. The main window closes
            // only when it succeeds.
            ProfileNameInputWindow.Close();
            
            if (!profileCreated)
            {
                Debug.LogError($"Failed to create profile {profileName}.");
                ProfileErrorWindow.SetMainText(LocalizationManager.GetTranslation("error-create-profile", true));
                ProfileErrorWindow.Open();
                return;
            }
            
            Window.Close();
        }

        private void OnNewProfileButtonClick()
        {
            // This guard uses the same limit as the interactable rule on NewProfileButton.
            if (_gm.ProfileService.CommonGameData.ProfileNames.Count >= ProfileSlots.Count)
            {
                return;
            }

            ProfileNameInput.text = "";
            ProfileNameInputWindow.Open();
            ProfileNameInput.Select();
            // Validating the cleared text sets the confirm button and tooltip for the empty field
            // right away.
            ValidateProfileNameInput(ProfileNameInput.text);
        }

        private void OnConfirmSelectionClick()
        {
            ProfileSlotUi newSlot = ProfileSlots.Find(s => s.IsSelected);
            // ChangeProfile is called only when the selection differs from the active profile,
            // because of short-circuit evaluation. Keeping the same profile just closes the
            // window.
            if (_gm.ProfileService.CurrentProfile.Name != newSlot.ProfileName &&
                !_gm.ProfileService.ChangeProfile(newSlot.ProfileName))
            {
                Debug.LogError($"Error occured while trying to change profile to '{newSlot}'");
                ProfileErrorWindow.SetMainText(LocalizationManager.GetTranslation("error-change-profile", true));
                ProfileErrorWindow.Open();
                return;
            }

            Window.Close();
        }

        private void OnModalOpen()
        {
            UpdateProfilesList();
            SelectCurrentProfileSlot();
        }

        /// <summary>
        /// Slots are compared by reference, so passing null or an object that is not in the list
        /// deselects every slot.
        /// </summary>
        private void SetSelectedProfileSlot(UnityEngine.Object slot)
        {
            for (int i = 0; i < ProfileSlots.Count; i++)
            {
                ProfileSlots[i].IsSelected = ProfileSlots[i] == slot;
                if (ProfileSlots[i].IsSelected)
                {
                    _selectedSlot = ProfileSlots[i];
                    _selectedSlot.Button.Select();
                }
            }

            // Delete stays disabled while there is only one profile, so the last profile can't be
            // removed.
            DeleteProfileButton.interactable = _gm.ProfileService.CommonGameData.ProfileNames.Count > 1;
        }

        private void UpdateProfilesList()
        {
            List<string> profileNames = _gm.ProfileService.CommonGameData.ProfileNames;
            for (int i = 0; i < ProfileSlots.Count; i++)
            {
                // Slots past the end of the name list get null and hide. For example, 2 names and
                // 4 slots fill slots 0 and 1, hide 2 and 3, and keep New enabled.
                string profileName = i < profileNames.Count ?  profileNames[i] : null;
                ProfileSlots[i].SetProfileName(profileName);
            }

            NewProfileButton.interactable = profileNames.Count < ProfileSlots.Count;
        }
    }
}
