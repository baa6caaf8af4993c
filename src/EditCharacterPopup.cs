/*
 * Lets the player change a crew member's looks and names in a popup. Appearance edits are made
 * directly on the passed CrewMemberData, and a preview avatar is refreshed after each change.
 * Setup must run before any button is used: it stores the data, the target avatar and a clone of
 * the starting appearance, and it hooks up the name editors, while Start wires each prev/next
 * button to a cycle method. Changing eye variant or body type is followed by a validation pass
 * that swaps any item not applicable to the current model. Done applies the buffered names and
 * rebuilds the avatar; Cancel restores the cloned appearance and never applies the names.
 */
using System.Collections.Generic;
using UnityEngine;
using JalreFen;

public class EditCharacterPopup : MonoBehaviour
{
	/*
	 * Script to edit the character that shows up in the menu mode, so the player can cosmetically change their appearance.
	 */

	[SerializeField]
	CharacterAvatar m_characterPreview;
	[SerializeField]
	UISelectable m_doneButton;
	[SerializeField]
	UISelectable m_cancelButton;
	[SerializeField]
	PrevNextButton m_hairStyle;
	[SerializeField]
	PrevNextButton m_hairColour;
	[SerializeField]
	PrevNextButton m_facialHair;
	[SerializeField]
	PrevNextButton m_facialHairColour;
	[SerializeField]
	PrevNextButton m_eyes;
	[SerializeField]
	PrevNextButton m_eyeColours;
	[SerializeField]
	PrevNextButton m_mouth;
	[SerializeField]
	PrevNextButton m_skin;
	[SerializeField]
	PrevNextButton m_body;
	[SerializeField]
	TextEditorButton m_firstNameButton;
	[SerializeField]
	TextEditorButton m_secondNameButton;
	[SerializeField]
	UISelectable[] m_facialHairDownChangeSource;
	[SerializeField]
	UISelectable[] m_facialHairDownChangeTarget;
	
	CrewMemberData m_currentData;
	/// <summary>
	/// Holds the appearance as it was at Setup; RevertAndClose puts it back because cycling changes
	/// the live appearance in place.
	/// </summary>
	CharacterAppearanceSetUp m_originalAppearance;
	/// <summary>
	/// Stores, per trait, the item last replaced during validation, so that switching back to a
	/// model that allows it restores the earlier choice instead of the first option.
	/// </summary>
	Dictionary<CharacterAppearanceSetUp.CharacterAppearanceTrait, CharacterAppearanceCatalogueItem> m_previouslyInvalidatedItems = new Dictionary<CharacterAppearanceSetUp.CharacterAppearanceTrait, CharacterAppearanceCatalogueItem>();

	/// <summary>
	/// Names are buffered here and only written to the crew member by SaveAndClose.
	/// </summary>
	string m_newFirstName;
	string m_newSecondName;

	CharacterAvatar m_avatar;

	public void Setup(CrewMemberData cmd, CharacterAvatar avatar)
	{
		m_currentData = cmd;

		m_avatar = avatar;

		m_originalAppearance = m_currentData.GetAppearance().Clone();

		m_characterPreview.SetUpForCrewMemberDataNoGear(cmd);

		m_firstNameButton.SetText(cmd.GetFirstName());
		m_secondNameButton.SetText(cmd.GetSecondName());

		m_newFirstName = cmd.GetFirstName().GetString();
		m_newSecondName = cmd.GetSecondName().GetString();

        CheckFacialHair();

        // A trimmed empty entry keeps the previous name, and the button is always reset to the
        // buffered name so it shows what will be saved.
        m_firstNameButton.OnTextIsChanged += (name) =>
		{

			if (name != null)
				name = name.Trim();

			if(name!="")
			{
				m_newFirstName = name.Trim();
			}

			m_firstNameButton.SetText(m_newFirstName);
		};

		m_secondNameButton.OnTextIsChanged += (name) =>
		{

            if (name != null)
                name = name.Trim();

            if (name != "")
			{
				m_newSecondName = name.Trim();
			}

			m_secondNameButton.SetText(m_newSecondName);
		};

	}

	/// <summary>
	/// With at most one facial hair option for the current model, the facial hair and facial hair
	/// colour rows are disabled and down navigation from each source selectable skips to the first
	/// name button. Otherwise each source points down to the target at the same index, so the
	/// target array needs at least as many entries as the source.
	/// </summary>
	void CheckFacialHair()
	{
        List<CharacterAppearanceCatalogueItem> facialHairOptions = Singleton<CharacterAppearanceCatalogue>.Instance.GetItemsApplicableForModel(CharacterAppearanceCatalogueItem.CharacterAppearanceType.FacialHair, m_currentData.GetAppearance().GetModelType().GetModelIndex());

        bool isActive = true;

        if (facialHairOptions.Count <= 1)
        {
            isActive = false;
            foreach(UISelectable item in m_facialHairDownChangeSource)
            {
                item.SetDownHint(m_firstNameButton);
            }
        }
        else
        {
            int index = 0;
            foreach (UISelectable item in m_facialHairDownChangeSource)
            {
                item.SetDownHint(m_facialHairDownChangeTarget[index]);
                index++;
            }
        }
        
        m_facialHair.SetNextButtonActive(isActive);
        m_facialHair.SetPreviousButtonActive(isActive);
        m_facialHairColour.SetPreviousButtonActive(isActive);
        m_facialHairColour.SetNextButtonActive(isActive);

    }

    /// <summary>
    /// Each pair of buttons maps to a trait. Eye variant and body use CycleItemAndValidate so that
    /// the other traits are re-checked afterwards. Eye colour has its own cycle because its count
    /// depends on the eye variant.
    /// </summary>
    void Start()
	{

		m_doneButton.OnClick += SaveAndClose;
		m_cancelButton.OnClick += RevertAndClose;

		m_hairStyle.OnNext += () =>
		{
            CycleItem(false, CharacterAppearanceSetUp.CharacterAppearanceTrait.HairMesh);
        };

		m_hairStyle.OnPrevious += () =>
		{
            CycleItem(true, CharacterAppearanceSetUp.CharacterAppearanceTrait.HairMesh);
		};

		m_hairColour.OnNext += () =>
		{
            CycleItem(false, CharacterAppearanceSetUp.CharacterAppearanceTrait.HairColour);
		};

		m_hairColour.OnPrevious += () =>
		{
            CycleItem(true, CharacterAppearanceSetUp.CharacterAppearanceTrait.HairColour);
		};
		
		m_facialHair.OnNext += () =>
		{
            CycleItem(false, CharacterAppearanceSetUp.CharacterAppearanceTrait.FacialHairMesh);
		};

		m_facialHair.OnPrevious += () =>
		{
            CycleItem(true, CharacterAppearanceSetUp.CharacterAppearanceTrait.FacialHairMesh);
		};

		m_facialHairColour.OnNext += () =>
		{
            CycleItem(false, CharacterAppearanceSetUp.CharacterAppearanceTrait.FacialHairColour);
		};

		m_facialHairColour.OnPrevious += () =>
		{
            CycleItem(true, CharacterAppearanceSetUp.CharacterAppearanceTrait.FacialHairColour);
		};

		m_eyes.OnNext += () =>
		{
            CycleItemAndValidate(false, CharacterAppearanceSetUp.CharacterAppearanceTrait.EyeVariant);
		};

		m_eyes.OnPrevious += () =>
		{
            CycleItemAndValidate(true, CharacterAppearanceSetUp.CharacterAppearanceTrait.EyeVariant);
		};

		m_eyeColours.OnNext += () =>
		{
			CycleEyeColour(false);
		};

		m_eyeColours.OnPrevious += () =>
		{
			CycleEyeColour(true);
		};

		m_mouth.OnNext += () =>
		{
            CycleItem(false, CharacterAppearanceSetUp.CharacterAppearanceTrait.MouthVariant);
		};

		m_mouth.OnPrevious += () =>
		{
            CycleItem(true, CharacterAppearanceSetUp.CharacterAppearanceTrait.MouthVariant);
		};

		m_skin.OnNext += () =>
		{
            CycleItem(false, CharacterAppearanceSetUp.CharacterAppearanceTrait.SkinColour);
		};

		m_skin.OnPrevious += () =>
		{
            CycleItem(true, CharacterAppearanceSetUp.CharacterAppearanceTrait.SkinColour);
		};

		m_body.OnNext += () =>
		{
            CycleItemAndValidate(false, CharacterAppearanceSetUp.CharacterAppearanceTrait.ModelType);
		};

		m_body.OnPrevious += () =>
		{
            CycleItemAndValidate(true, CharacterAppearanceSetUp.CharacterAppearanceTrait.ModelType);
		};

	}

	void CycleEyeColour(bool backwards)
    {
		int current = m_currentData.GetAppearance().GetEyeColour();
		int total = m_currentData.GetAppearance().GetEyeVariant().GetNumColourVariants();
        // C# % keeps the sign, so stepping back from 0 gives -1, which is wrapped to the last
        // colour; with total 4 it becomes 3.
        int nextIndex = (current + (backwards ? -1 : 1)) % total;
		if (nextIndex < 0)
			nextIndex = total - 1;

		m_currentData.GetAppearance().SetEyeColour(nextIndex);
		m_characterPreview.SetUpForCrewMemberDataNoGear(m_currentData);
    }

    /// <summary>
    /// Steps to the neighbouring item in the catalogue list for this trait's type and the current
    /// model, wrapping at both ends; it does nothing when that list is empty.
    /// </summary>
    void CycleItem(bool backwards, CharacterAppearanceSetUp.CharacterAppearanceTrait at)
    {
        CharacterAppearanceCatalogueItem current = m_currentData.GetAppearance().GetItem(at);
        List<CharacterAppearanceCatalogueItem> options = Singleton<CharacterAppearanceCatalogue>.Instance.GetItemsApplicableForModel(GetAppearanceTypeForTrait(at), m_currentData.GetAppearance().GetModelType().GetModelIndex());

        if (options.Count > 0)
        {

			// An item not in the list has IndexOf -1, clamped to 0, so with 3 options forward
			// lands on 1 and backward gives -1, wrapped to 2; from index 2, forward gives 3 % 3 =
			// 0.
			int index = (Mathf.Max(options.IndexOf(current), 0) + (backwards ? -1 : 1)) % options.Count;
			if (index < 0)
				index = options.Count - 1;

            CharacterAppearanceCatalogueItem next = options[index];

			m_currentData.GetAppearance().SetItem(at, next);

			m_characterPreview.SetUpForCrewMemberDataNoGear(m_currentData);
		}
	}

	void CycleItemAndValidate(bool backwards, CharacterAppearanceSetUp.CharacterAppearanceTrait at)
	{
        // Every trait except the model type itself is then re-checked against the current model.
        CycleItem(backwards, at);
		ValidateItem(CharacterAppearanceSetUp.CharacterAppearanceTrait.HairMesh);
		ValidateItem(CharacterAppearanceSetUp.CharacterAppearanceTrait.HairColour);
		ValidateItem(CharacterAppearanceSetUp.CharacterAppearanceTrait.FacialHairMesh);
		ValidateItem(CharacterAppearanceSetUp.CharacterAppearanceTrait.FacialHairColour);
		ValidateItem(CharacterAppearanceSetUp.CharacterAppearanceTrait.EyeVariant);
		ValidateItem(CharacterAppearanceSetUp.CharacterAppearanceTrait.MouthVariant);
		ValidateItem(CharacterAppearanceSetUp.CharacterAppearanceTrait.SkinColour);
		// The eye colour index is wrapped into the new variant's range; for example, colour 5 with
		// 3 variants becomes 2.
		m_currentData.GetAppearance().SetEyeColour(m_currentData.GetAppearance().GetEyeColour() % m_currentData.GetAppearance().GetEyeVariant().GetNumColourVariants());
		m_characterPreview.SetUpForCrewMemberDataNoGear(m_currentData);
		// The number of facial hair options can differ between models, so the row's enabled state
		// and navigation are recomputed.
		CheckFacialHair();
	}

	/// <summary>
	/// Facial hair colour maps to the hair colour catalogue type, so both draw from the same list;
	/// traits not listed fall back to the base model type.
	/// </summary>
	public CharacterAppearanceCatalogueItem.CharacterAppearanceType GetAppearanceTypeForTrait(CharacterAppearanceSetUp.CharacterAppearanceTrait at)
    {
		switch(at)
        {
			case CharacterAppearanceSetUp.CharacterAppearanceTrait.EyeVariant:
				return CharacterAppearanceCatalogueItem.CharacterAppearanceType.EyeVariant;
			case CharacterAppearanceSetUp.CharacterAppearanceTrait.FacialHairColour:
				return CharacterAppearanceCatalogueItem.CharacterAppearanceType.HairColour;
			case CharacterAppearanceSetUp.CharacterAppearanceTrait.FacialHairMesh:
				return CharacterAppearanceCatalogueItem.CharacterAppearanceType.FacialHair;
			case CharacterAppearanceSetUp.CharacterAppearanceTrait.HairColour:
				return CharacterAppearanceCatalogueItem.CharacterAppearanceType.HairColour;
			case CharacterAppearanceSetUp.CharacterAppearanceTrait.HairMesh:
				return CharacterAppearanceCatalogueItem.CharacterAppearanceType.HairModelType;
			case CharacterAppearanceSetUp.CharacterAppearanceTrait.ModelType:
				return CharacterAppearanceCatalogueItem.CharacterAppearanceType.BaseModelType;
			case CharacterAppearanceSetUp.CharacterAppearanceTrait.MouthVariant:
				return CharacterAppearanceCatalogueItem.CharacterAppearanceType.MouthVariant;
			case CharacterAppearanceSetUp.CharacterAppearanceTrait.SkinColour:
				return CharacterAppearanceCatalogueItem.CharacterAppearanceType.SkinColour;
			default:
				return CharacterAppearanceCatalogueItem.CharacterAppearanceType.BaseModelType;
		}
	}

	/// <summary>
	/// Leaves the item alone if it is applicable to the current model, or if the model has no
	/// options for this type.
	/// </summary>
	private void ValidateItem(CharacterAppearanceSetUp.CharacterAppearanceTrait at)
	{
		CharacterAppearanceCatalogueItem current = m_currentData.GetAppearance().GetItem(at);
		int currentModelTypeIndex = m_currentData.GetAppearance().GetModelType().GetModelIndex();
		// The other model index is 1 minus the current one, so 0 and 1 swap.
		int otherModelTypeIndex = 1-m_currentData.GetAppearance().GetModelType().GetModelIndex();
		List<CharacterAppearanceCatalogueItem> listCurrentType = Singleton<CharacterAppearanceCatalogue>.Instance.GetItemsApplicableForModel(GetAppearanceTypeForTrait(at), currentModelTypeIndex);
		List<CharacterAppearanceCatalogueItem> listOtherlType = Singleton<CharacterAppearanceCatalogue>.Instance.GetItemsApplicableForModel(GetAppearanceTypeForTrait(at), otherModelTypeIndex);
		if (listCurrentType.Count > 0 && 
			!listCurrentType.Contains(current))
		{
			// An item that should match by index is replaced by the item at the same position in
			// the current model's list, clamped to its last entry; for example, position 4 with 3
			// current items gives index 2.
			if (listOtherlType.Contains(current) && current.ShouldMatchIndex())
			{
				int indexInOtherList = listOtherlType.IndexOf(current);
				CharacterAppearanceCatalogueItem item = listCurrentType[Mathf.Clamp(indexInOtherList,0, listCurrentType.Count - 1)];
                m_currentData.GetAppearance().SetItem(at, item);
            }
            else
            {

				CharacterAppearanceCatalogueItem previous;
				m_previouslyInvalidatedItems.TryGetValue(at, out previous);

				// Otherwise the item remembered from an earlier invalidation is restored when it
				// fits this model, else the first option is taken, and the replaced item is
				// remembered in turn.
				if (previous != null && listCurrentType.Contains(previous))
				{
					m_currentData.GetAppearance().SetItem(at, previous);
				}
				else
				{
					m_currentData.GetAppearance().SetItem(at, listCurrentType[0]);
				}

				m_previouslyInvalidatedItems[at] = current;
            }
		}
	}

	private void SaveAndClose()
	{
        // The appearance was already changed in place, so only the names need applying before the
        // avatar is rebuilt from the data.
        m_currentData.Rename(m_newFirstName, m_newSecondName);
		m_avatar.SetUpFromMemberData(m_currentData);
		Singleton<JalreFen.UIPopupManager>.Instance.DismissCurrentPopup();
	}

	private void RevertAndClose()
	{
		m_currentData.SetAppearance(m_originalAppearance);
		m_avatar.SetUpFromMemberData(m_currentData);
		Singleton<JalreFen.UIPopupManager>.Instance.DismissCurrentPopup();
	}
}
