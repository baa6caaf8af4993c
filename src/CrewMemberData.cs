/*
 * Holds one crew member's persistent record: names, primary and optional secondary role,
 * appearance, equipment, age, two backstory traits and statistics. Newtonsoft's opt-in mode
 * serializes only the [JsonProperty] fields. Constructors build a member from a seed, from a role
 * with random looks and names, from a template asset, from imported data, or by copying another
 * member. Each constructor that calls GenerateBackstory picks two trait groups from the backstory
 * catalogue. Display strings for names and the bio are built lazily into non-serialized caches;
 * Rename rebuilds the name caches and the copy constructor clears them. Equipment totals are
 * worked out on each call by walking every item in the equipment set.
 */
using Newtonsoft.Json;
using UnityEngine;

[JsonObject(MemberSerialization.OptIn)]
public class CrewMemberData {
    [JsonProperty]
    private string m_firstName;
    [JsonProperty]
    private string m_secondName;
    [JsonProperty]
    private CrewMemberRoleData m_primaryRole;
    [JsonProperty]
    private CrewMemberRoleData m_secondaryRole;
    [JsonProperty]
    private CharacterAppearanceSetUp m_appearanceSetUp;
    [JsonProperty]
    private CrewEquipmentSetUp m_equipmentSetUp;
    /// <summary>
    /// Zero means no age has been chosen yet; GetBioText and the role constructor replace it with a
    /// random age from the backstory catalogue.
    /// </summary>
    [JsonProperty]
    private int m_age = 0;

    /// <summary>
    /// Trait group identifiers and chosen entries are kept as plain text, and GetBioText checks
    /// them against the catalogue before use.
    /// </summary>
    [JsonProperty]
    private string m_traitGroupA;
    [JsonProperty]
    private string m_traitA;
    [JsonProperty]
    private string m_traitGroupB;
    [JsonProperty]
    private string m_traitB;
    /// <summary>
    /// The initializer gives both a fresh object and loaded data that lacks this property an empty
    /// statistics object.
    /// </summary>
    [JsonProperty]
    private CrewmemberStatistics m_stats = new CrewmemberStatistics();

    public CrewMemberData() { }

    /// <summary>
    /// Roles, appearance and equipment are rebuilt as new objects, so edits to the copy don't reach
    /// the source; strings and age are copied as values. The secondary role is copied only if
    /// present, and m_stats is not copied, so the copy keeps the new statistics object from its
    /// field initializer.
    /// </summary>
    public CrewMemberData(CrewMemberData copy) {
        m_firstName = copy.m_firstName;
        m_secondName = copy.m_secondName;
        m_primaryRole = new CrewMemberRoleData(copy.m_primaryRole);
        if (copy.m_secondaryRole != null) {
            m_secondaryRole = new CrewMemberRoleData(copy.m_secondaryRole);
        }
        m_appearanceSetUp = copy.m_appearanceSetUp.Clone();
        m_equipmentSetUp = new CrewEquipmentSetUp(copy.m_equipmentSetUp);
        m_age = copy.m_age;
        m_traitGroupA = copy.m_traitGroupA;
        m_traitA = copy.m_traitA;
        m_traitGroupB = copy.m_traitGroupB;
        m_traitB = copy.m_traitB;
        // Clearing the caches makes GetFullName, GetFirstName and GetSecondName rebuild from the
        // copied names on first use.
        m_fullNameProcessed = null;
        m_firstNameProcessed = null;
        m_secondNameProcessed = null;
    }
	/// <summary>
	/// Sets only a seeded random appearance, default equipment and traits; names, role and age stay
	/// unset, and GetBioText fills in the age later.
	/// </summary>
	public CrewMemberData(int seed) {
		m_appearanceSetUp = new CharacterAppearanceSetUp();
        m_appearanceSetUp.GenerateRandom(seed);
		m_equipmentSetUp = new CrewEquipmentSetUp();
		m_equipmentSetUp.SetDefault();
        GenerateBackstory();
    }

	/// <summary>
	/// Joins first name, surname and primary role type with no separator, e.g. "Ann" and "Lee" give
	/// "AnnLee" followed by the role type's string form.
	/// </summary>
	public string GetHashName() {
        return m_firstName + m_secondName + m_primaryRole.GetRoleType();
	}
    /// <summary>
    /// Recreates the statistics object if it is null, so callers such as GetStatsText always
    /// receive an object.
    /// </summary>
    public CrewmemberStatistics GetStats() {
        if (m_stats == null) {
            m_stats = new CrewmemberStatistics();
        }
        return m_stats;
    }

    /// <summary>
    /// Takes the first two groups from a request for two and picks one random entry from each, so
    /// the catalogue call must return at least two groups.
    /// </summary>
    private void GenerateBackstory() {
        var groups = JalreFen.Singleton<CrewMemberBackstoryCatalogue>.Instance.GetRandomGroups(2);
        m_traitGroupA = groups[0].GetIdentifierName();
        m_traitA = groups[0].GetRandomEntry();
        m_traitGroupB = groups[1].GetIdentifierName();
        m_traitB = groups[1].GetRandomEntry();
        
    }

    /// <summary>
    /// Builds the bio once and caches it in m_fullBio, which is not saved, so each loaded object
    /// rebuilds it on its first call.
    /// </summary>
    public ProcessedLanguageData.ProcessedString GetBioText() {
        if (m_age == 0) {
            m_age = JalreFen.Singleton<CrewMemberBackstoryCatalogue>.Instance.GetRandomAge();
        }
        // If either stored trait is not valid in the catalogue, both traits are regenerated before
        // the text is built, so a stale pair is replaced rather than shown.
        if (m_fullBio == null) {
            if (!JalreFen.Singleton<CrewMemberBackstoryCatalogue>.Instance.IsValid(m_traitGroupA, m_traitA) || !JalreFen.Singleton<CrewMemberBackstoryCatalogue>.Instance.IsValid(m_traitGroupB, m_traitB)) {
                GenerateBackstory();
            }
            m_fullBio = JalreFen.Singleton<CrewMemberBackstoryCatalogue>.Instance.GetFullBackstory(m_traitGroupA, m_traitA, m_traitGroupB, m_traitB, m_age);
        }
        return m_fullBio;
    }
    /// <summary>
    /// Rebuilt on every call: the trait format text is filled with the fighters-destroyed heading
    /// and the current enemy-ships-destroyed count.
    /// </summary>
    public ProcessedLanguageData.ProcessedString GetStatsText() {
        var stats = GetStats();
        var count = new ProcessedLanguageDataHelpers.ProcessedLanguageInt();
        count.SetValue(stats.GetEnemyShipsDestroyed().Get());
        return JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("backstory_format_trait").GetProcessed(new ProcessedLanguageData.ProcessedString[] {
            JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("stat_heading_fighters_destroyed").GetProcessed(),
            count.GetProcessed()
        });
    }

	/// <summary>
	/// Gives a new member of the given role random looks, default equipment, random names, a random
	/// age and backstory traits.
	/// </summary>
	public CrewMemberData(CrewRoleTypeData crdt) {
        m_primaryRole = new CrewMemberRoleData(crdt);
        m_appearanceSetUp = new CharacterAppearanceSetUp();
        m_appearanceSetUp.GenerateRandom();
        m_equipmentSetUp = new CrewEquipmentSetUp();
        m_equipmentSetUp.SetDefault();

        // Model index 1 draws from the female first-name list; every other index uses the male
        // list.
        if (m_appearanceSetUp.GetModelType().GetModelIndex() == 1) {
            m_firstName = JalreFen.Singleton<CrewNamesCatalogue>.Instance.GetFirstNameFemale();
        } else {
            m_firstName = JalreFen.Singleton<CrewNamesCatalogue>.Instance.GetFirstNameMale();
        }
        m_secondName = JalreFen.Singleton<CrewNamesCatalogue>.Instance.GetSurname();
        if (m_age == 0) {
            m_age = JalreFen.Singleton<CrewMemberBackstoryCatalogue>.Instance.GetRandomAge();
        }
        GenerateBackstory();
    }
    
    /// <summary>
    /// Copies appearance, names and five equipment items from a template asset. Age stays 0 until
    /// GetBioText assigns one.
    /// </summary>
    public CrewMemberData(CrewRoleTypeData crdt, CrewMemberDataScriptableObject scriptableObject) {
        m_primaryRole = new CrewMemberRoleData(crdt);
        m_appearanceSetUp = new CharacterAppearanceSetUp(scriptableObject);
        m_equipmentSetUp = new CrewEquipmentSetUp();
        m_equipmentSetUp.SetDefault();
        // SetDefault runs first, so these items replace the defaults; gloves, boots and holster
        // always use variant 0.
        m_equipmentSetUp.SetItem(scriptableObject.m_headGear, scriptableObject.m_headGearVariantIndex);
        m_equipmentSetUp.SetItem(scriptableObject.m_gloves, 0);
        m_equipmentSetUp.SetItem(scriptableObject.m_boots, 0);
        m_equipmentSetUp.SetItem(scriptableObject.m_clothing, scriptableObject.m_clothingVariantIndex);
        m_equipmentSetUp.SetItem(scriptableObject.m_holster, 0);

        m_firstName = scriptableObject.m_firstName;
        m_secondName = scriptableObject.m_surname;
        GenerateBackstory();
    }

	/// <summary>
	/// Maps the imported primary skill to a crew role: Navigator and RadioOp both map to
	/// CrewRole_Comms, and a skill not listed leaves crdt null, which is passed on as is. No traits
	/// or age are set here; GetBioText supplies the age and regenerates any traits the catalogue
	/// does not accept.
	/// </summary>
	public CrewMemberData(BomberCrewCrewmemberData import) {
        CrewRoleTypeData crdt = null;

        switch (import.GetPrimarySkill().m_skillType) {
            case BomberCrewCrewmemberData.SpecialisationSkill.BombAiming:
                crdt = JalreFen.Singleton<CrewRoleCatalogue>.Instance.GetCrewRole("CrewRole_SecurityOfficer");
                break;
            case BomberCrewCrewmemberData.SpecialisationSkill.Engineer:
                crdt = JalreFen.Singleton<CrewRoleCatalogue>.Instance.GetCrewRole("CrewRole_Engineer");
                break;
            case BomberCrewCrewmemberData.SpecialisationSkill.Gunning:
                crdt = JalreFen.Singleton<CrewRoleCatalogue>.Instance.GetCrewRole("CrewRole_Combat");
                break;
            case BomberCrewCrewmemberData.SpecialisationSkill.Navigator:
                crdt = JalreFen.Singleton<CrewRoleCatalogue>.Instance.GetCrewRole("CrewRole_Comms");
                break;
            case BomberCrewCrewmemberData.SpecialisationSkill.Piloting:
                crdt = JalreFen.Singleton<CrewRoleCatalogue>.Instance.GetCrewRole("CrewRole_Captain");
                break;
            case BomberCrewCrewmemberData.SpecialisationSkill.RadioOp:
                crdt = JalreFen.Singleton<CrewRoleCatalogue>.Instance.GetCrewRole("CrewRole_Comms");
                break;
        }
        m_primaryRole = new CrewMemberRoleData(crdt);

        m_appearanceSetUp = new CharacterAppearanceSetUp(import);
        m_equipmentSetUp = new CrewEquipmentSetUp();
        m_equipmentSetUp.SetDefault();

        m_firstName = import.GetFirstName();
        m_secondName = import.GetSurname();
    }

    /// <summary>
    /// Display caches carry no [JsonProperty], so opt-in serialization leaves them out of JSON, and
    /// they are rebuilt lazily.
    /// </summary>
    [System.NonSerialized]
    private ProcessedLanguageData.ProcessedString m_firstNameProcessed = null;
    [System.NonSerialized]
    private ProcessedLanguageData.ProcessedString m_secondNameProcessed = null;
    [System.NonSerialized]
    private ProcessedLanguageData.ProcessedString m_fullNameProcessed = null;
    [System.NonSerialized]
    private ProcessedLanguageData.ProcessedString m_fullBio = null;

    public ProcessedLanguageData.ProcessedString GetFullName() {
        if (m_fullNameProcessed == null) {
            m_fullNameProcessed = new ProcessedLanguageData.ProcessedString(string.Format("{0} {1}", m_firstName, m_secondName));
        }
        return m_fullNameProcessed;
    }

    /// <summary>
    /// Both names are trimmed and applied only if neither ends up empty; e.g. " Ada " with ""
    /// leaves the current name unchanged. On success all three name caches are replaced together,
    /// so they stay consistent with each other.
    /// </summary>
    public void Rename(string firstName, string secondName) {
        firstName = firstName.Trim();
        secondName = secondName.Trim();
        if (firstName != "" && secondName != "") {
            m_firstName = firstName;
            m_secondName = secondName;
            m_firstNameProcessed = new ProcessedLanguageData.ProcessedString(m_firstName);
            m_secondNameProcessed = new ProcessedLanguageData.ProcessedString(m_secondName);
            m_fullNameProcessed = new ProcessedLanguageData.ProcessedString(string.Format("{0} {1}", m_firstName, m_secondName));
        }
    }

    public ProcessedLanguageData.ProcessedString GetFirstName() {
        if (m_firstNameProcessed == null) {
            m_firstNameProcessed = new ProcessedLanguageData.ProcessedString(m_firstName);
        }
        return m_firstNameProcessed;
    }

    public ProcessedLanguageData.ProcessedString GetSecondName() {
        if (m_secondNameProcessed == null) {
            m_secondNameProcessed = new ProcessedLanguageData.ProcessedString(m_secondName);
        }
        return m_secondNameProcessed;
    }

    public CrewEquipmentSetUp GetEquipment() {
        return m_equipmentSetUp;
    }

    public CharacterAppearanceSetUp GetAppearance() {
        return m_appearanceSetUp;
    }

    public void SetAppearance(CharacterAppearanceSetUp appearance) {
        m_appearanceSetUp = appearance;
    }

    public CrewMemberRoleData GetRolePrimary() {
        return m_primaryRole;
    }

    public void SetRoleSecondary(CrewMemberRoleData role) {
        m_secondaryRole = role;
    }

    public CrewMemberRoleData GetRoleSecondary() {
        return m_secondaryRole;
    }

    /// <summary>
    /// Asks the texture pool for a texture tied to this object; if there is none, it renders one
    /// through the photo booth and looks it up again.
    /// </summary>
    public JalreFen.TexturePool.ActiveTexture GetPortraitPictureTexture() {
        if (JalreFen.Singleton<JalreFen.TexturePool>.Instance.GetAssociatedTexture(this) == null) {
            RefreshPortrait();
        }
        return JalreFen.Singleton<JalreFen.TexturePool>.Instance.GetAssociatedTexture(this);
    }

    /// <summary>
    /// Sums armor over all equipped items; no items give 0.
    /// </summary>
    public int CalculateArmourValue() {
        int value = 0;
        var items = m_equipmentSetUp.GetAllItems();
        foreach(var item in items) {
            value += item.GetArmorValue();
        }
        return value;
    }
    /// <summary>
    /// Multiplies (1 + speed boost) over all items and returns the product as a percentage: boosts
    /// 0.1 and 0.2 give 1.1 × 1.2 = 1.32, returned as 132; no items give 100.
    /// </summary>
    public int CalculateMovementValue() {
        float multiplier = 1f;
        var items = m_equipmentSetUp.GetAllItems();
        foreach (var item in items) {
            multiplier *= 1f + item.GetSpeedBoost();
        }
        return Mathf.RoundToInt(multiplier * 100f);
    }
    /// <summary>
    /// Uses the same summing as armor, over each item's radiation resistance.
    /// </summary>
    public int CalculateRadiationResistanceValue() {
        int value = 0;
        var items = m_equipmentSetUp.GetAllItems();
        foreach (var item in items) {
            value += item.GetRadiationResistanceValue();
        }
        return value;
    }
    /// <summary>
    /// Vacuum resistance total over all items, 0 with none equipped.
    /// </summary>
    public int CalculateVacuumResistanceValue() {
        int value = 0;
        var items = m_equipmentSetUp.GetAllItems();
        foreach (var item in items) {
            value += item.GetVacuumResistanceValue();
        }
        return value;
    }

    

    /// <summary>
    /// GetPortraitPictureTexture calls this when the pool has no texture for this member yet.
    /// </summary>
    public void RefreshPortrait() {
        JalreFen.Singleton<CharacterAvatarPhotoBooth>.Instance.RenderForCrewman(this);
    }
}
