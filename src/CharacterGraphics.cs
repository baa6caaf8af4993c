/*
 * Gives a crew character its look. It makes private copies of the body, spacesuit and gear
 * materials, writes appearance and equipment textures into them, switches between the male, female
 * and spacesuit models, and tints the materials with room lighting. SetMaterial must run before
 * any texture or colour write; the public setters call it, except SetItem, which relies on
 * SetFromEquipment having done so. SetFromAppearanceSetUp stores the appearance that SetModel and
 * SetHair read later. SetItem records per-slot gear flags that SetModel uses to show the gear
 * again after the spacesuit hid it. Outside battlestation mode, Tick refreshes the lighting
 * colours and writes each one only when it has changed.
 */
using UnityEngine;
using JalreFen;
using static CrewEquipmentCatalogueItem;

public class CharacterGraphics : MonoBehaviour, UpdateList.ManualUpdateable
{
    // rim light, highlight and shadow colours for the whole character for how they show up in openspace
    [SerializeField]
    private Color m_outsideRimColor = Color.white;
    [SerializeField]
    private Color m_outsideHighlightColor = new Color(0.5f, 0.5f, 0.5f);
    [SerializeField]
    private Color m_outsideShadowColor = new Color(0.0f, 0.2f, 0.2f);

    /// <summary>
    /// Body renderers. The first one's shared material is the template for the body copy, and that
    /// copy goes into slot 0 of every renderer listed here.
    /// </summary>
    [SerializeField]
    private SkinnedMeshRenderer[] m_renderer;
    /// <summary>
    /// May be null or empty; in that case the spacesuit material reference points at the body copy,
    /// so writes to it land on the body material.
    /// </summary>
    [SerializeField]
    private SkinnedMeshRenderer[] m_rendererSpaceSuit;
    /// <summary>
    /// Gear renderers share one material copy whose texture slots hold headgear (_Tex0), gloves
    /// (_Tex1), holster (_Tex2) and boots (_Tex3).
    /// </summary>
    [SerializeField]
    private SkinnedMeshRenderer[] m_gearRenderer;
    [SerializeField]
    private GameObject m_modelMale;
    [SerializeField]
    private GameObject m_modelFemale;
    /// <summary>
    /// Optional; when null, SetModel shows the male or female model even while m_inSpaceSuit is
    /// true.
    /// </summary>
    [SerializeField]
    private GameObject m_modelSpaceSuit;
    [SerializeField]
    private CharacterAvatar m_avatar;
    [SerializeField]
    private Transform m_holdItemTransform;
    [SerializeField]
    private Transform m_holdItemTransformLeft;
    [SerializeField]
    private SkinnedMeshRenderer m_hairMesh;
    [SerializeField]
    private SkinnedMeshRenderer m_facialHairMesh;
    [SerializeField]
    private GameObject m_hairEnable;
    [SerializeField]
    private GameObject m_facialHairEnable;
    [SerializeField]
    private Mesh m_defaultMeshMale; // there is a default mesh for male and female and the head is different in both
    [SerializeField]
    private Mesh m_defaultMeshFemale;
    [SerializeField]
    private SkinnedMeshRenderer m_bootsRenderer;
    [SerializeField]
    private SkinnedMeshRenderer m_glovesRenderer;
    [SerializeField]
    private SkinnedMeshRenderer m_headgearRenderer;
    [SerializeField]
    private SkinnedMeshRenderer m_holsterRenderer;
    [SerializeField]
    private CharacterPreviewFlashes m_previewFlashes;
    /// <summary>
    /// When set, OnEnable writes the fixed outside colours once and the component is never
    /// registered for Tick.
    /// </summary>
    [SerializeField]
    private bool m_battlestationMode;
    /// <summary>
    /// When set, every mesh swap is followed by UpdateMesh on the OutlineMesh component of the same
    /// object, so that object must carry one.
    /// </summary>
    [SerializeField]
    private bool m_hasOutlines;

    /// <summary>
    /// Per-character copies, so tinting or texturing one character leaves other characters that use
    /// the same source material unchanged; OnDestroy destroys them.
    /// </summary>
    private Material m_instancedMaterial;
    private Material m_instancedMaterialSpaceSuit;
    private Material m_instancedGearMaterial;

    /// <summary>
    /// Makes SetMaterial create the copies at most once, and tells OnDestroy whether any copies
    /// exist.
    /// </summary>
    private bool m_hasSetMaterial;
    private bool m_inSpaceSuit;
    /// <summary>
    /// Scales only the body material's highlight colour; it is read only when that colour is next
    /// written in OnEnable or Tick.
    /// </summary>
    private float m_charredAmount;

    private CharacterAppearanceSetUp m_appearance;
    private CrewEquipmentSetUp m_equipment;

    /// <summary>
    /// True while the male and female renderers hold a clothing item's override meshes, so the
    /// default meshes are restored only once.
    /// </summary>
    private bool m_isMeshOverridden;

    /// <summary>
    /// Gear visibility is remembered here because the spacesuit branch of SetModel hides all gear,
    /// and the other branch restores it from these flags.
    /// </summary>
    private bool m_hasHeadGear;
    private bool m_hasBoots;
    private bool m_hasHolster;
    private bool m_hasGloves;
    private bool m_headgearHidesHair;
    /// <summary>
    /// Last colours written to the materials; Tick compares against them to skip SetColor calls
    /// when the lighting has not changed.
    /// </summary>
    private Color m_previousColorRim;
    private Color m_previousColorHighlight;
    private Color m_previousColorShadow;

    public CharacterPreviewFlashes GetPreviewFlashes()
    {
        return m_previewFlashes;
    }

    /// <summary>
    /// Affects only the body material; the spacesuit and gear copies are not flagged.
    /// </summary>
    public void SetPreviewFlash()
    {
        SetMaterial();
        m_instancedMaterial.SetFloat("_FlashEquipmentOnly", 1f);
    }

    private void OnDestroy()
    {
		// Skipped when SetMaterial never ran, because the fields then still hold no copies.
		if (m_hasSetMaterial)
		{
			Object.Destroy (m_instancedGearMaterial);
			Object.Destroy (m_instancedMaterial);
			Object.Destroy (m_instancedMaterialSpaceSuit);
		}
    }

    /// <summary>
    /// Returns the spacesuit copy while suited, which is the body copy itself when no spacesuit
    /// renderers are set.
    /// </summary>
    public Material GetMaterial()
    {
        SetMaterial();
        if (m_inSpaceSuit)
        {
            return m_instancedMaterialSpaceSuit;
        }
        else
        {
            return m_instancedMaterial;
        }
    }

    public bool IsInSpacesuit()
    {
        return m_inSpaceSuit;
    }

    public CharacterAppearanceSetUp GetAppearanceSetup()
    {
        return m_appearance;
    }

    public void SetSpacesuit(bool spacesuit)
    {
        // The model is rebuilt only on a real change. Switching out of the suit reads
        // m_appearance, so an appearance must be set first.
        if (m_inSpaceSuit != spacesuit)
        {
            m_inSpaceSuit = spacesuit;
            SetModel();
        }
    }

    public float GetCharredAmount()
    {
        return m_charredAmount;
    }

    /// <summary>
    /// Only stores the value; the tint does not change until OnEnable or Tick next writes the
    /// highlight colour.
    /// </summary>
    public void SetCharredAmount(float amt)
    {
        m_charredAmount = amt;
    }

    private void SetMaterial()
    {
        if (!m_hasSetMaterial)
        {
            // The first body renderer's material is copied; every other material slot on each
            // renderer keeps its shared material.
            m_instancedMaterial = Instantiate(m_renderer[0].sharedMaterial);
            foreach (SkinnedMeshRenderer rend in m_renderer)
            {
                // sharedMaterials hands back an array copy, so slot 0 is replaced in that copy and
                // the whole array is assigned back.
                Material[] mats = rend.sharedMaterials;
                mats[0] = m_instancedMaterial;
                rend.sharedMaterials = mats;
            }

            if (m_rendererSpaceSuit != null && m_rendererSpaceSuit.Length > 0)
            {
                m_instancedMaterialSpaceSuit = Instantiate(m_rendererSpaceSuit[0].sharedMaterial);
                foreach (SkinnedMeshRenderer rend in m_rendererSpaceSuit)
                {
                    Material[] mats = rend.sharedMaterials;
                    mats[0] = m_instancedMaterialSpaceSuit;
                    rend.sharedMaterials = mats;
                }
            }
            else
            {
                m_instancedMaterialSpaceSuit = m_instancedMaterial;
            }

            if (m_gearRenderer != null)
            {
                m_instancedGearMaterial = Instantiate(m_gearRenderer[0].sharedMaterial);
                foreach (SkinnedMeshRenderer rend in m_gearRenderer)
                {
                    Material[] mats = rend.sharedMaterials;
                    mats[0] = m_instancedGearMaterial;
                    rend.sharedMaterials = mats;
                }
            }
            m_hasSetMaterial = true;
        }
    }

    /// <summary>
    /// Applies one equipment item to its slot. The material copies must already exist, so callers
    /// go through SetFromEquipment or call SetMaterial first.
    /// </summary>
    public void SetItem(CrewEquipmentCatalogueItem item, int variantIndex)
    {
        CrewEquipmentType type = item.GetCrewEquipmentType();
        switch (type)
        {
            case CrewEquipmentType.Clothing:
                // A fixed texture on the item wins; only when it has none is the variant chosen by
                // variantIndex used.
                Texture2D tex = item.GetTexture();
                if (tex == null)
                {
                    tex = item.GetTextureVariant(variantIndex);
                }
                // Clothing is written only into the body copy's _Tex0, not into the spacesuit
                // copy.
                m_instancedMaterial.SetTexture("_Tex0", tex);
                // Both models get their override mesh, index 0 for male and 1 for female,
                // whichever model is active, so a later model switch still shows the clothing.
                if (item.OverrideBodyMesh())
                {
                    m_modelMale.GetComponent<SkinnedMeshRenderer>().sharedMesh = item.GetOverriddenMesh(0);
                    m_modelFemale.GetComponent<SkinnedMeshRenderer>().sharedMesh = item.GetOverriddenMesh(1);
                    if (m_hasOutlines)
                    {
                        m_modelMale.GetComponent<OutlineMesh>().UpdateMesh();
                        m_modelFemale.GetComponent<OutlineMesh>().UpdateMesh();
                    }
                    m_isMeshOverridden = true;
                }
                else
                {
                    // Defaults are restored only if an earlier clothing item replaced them.
                    if (m_isMeshOverridden)
                    {
                        m_modelMale.GetComponent<SkinnedMeshRenderer>().sharedMesh = m_defaultMeshMale;
                        m_modelFemale.GetComponent<SkinnedMeshRenderer>().sharedMesh = m_defaultMeshFemale;
                        if (m_hasOutlines)
                        {
                            m_modelMale.GetComponent<OutlineMesh>().UpdateMesh();
                            m_modelFemale.GetComponent<OutlineMesh>().UpdateMesh();
                        }
                        m_isMeshOverridden = false;
                    }
                }
                break;
            case CrewEquipmentType.Headgear:
                // A none item hides the headgear renderer and clears both flags, so the hair can
                // show again.
                if (!item.IsNoneItem())
                {
                    tex = item.GetTexture();
                    if (tex == null)
                    {
                        tex = item.GetTextureVariant(variantIndex);
                    }
                    m_instancedGearMaterial.SetTexture("_Tex0", tex);
                    m_headgearRenderer.sharedMesh = item.GetMesh();
                    if (m_hasOutlines)
                    {
                        m_headgearRenderer.GetComponent<OutlineMesh>().UpdateMesh();
                    }
                    m_hasHeadGear = true;
                    m_headgearRenderer.gameObject.SetActive(true);
                    m_headgearHidesHair = item.ShouldHideHairMesh();
                }
                else
                {
                    m_headgearRenderer.gameObject.SetActive(false);
                    m_hasHeadGear = false;
                    m_headgearHidesHair = false;
                }
                // Hair is re-evaluated after every headgear change; for example, swapping a
                // hair-hiding helmet for none turns the hair back on.
                SetHair(m_headgearHidesHair);
                break;
            case CrewEquipmentType.Gloves:
                if (!item.IsNoneItem())
                {
                    tex = item.GetTexture();
                    if (tex == null)
                    {
                        tex = item.GetTextureVariant(variantIndex);
                    }
                    // Gloves use _Tex1 of the gear copy, separate from the body copy's skin
                    // texture in _Tex1.
                    m_instancedGearMaterial.SetTexture("_Tex1", tex);
                    m_glovesRenderer.sharedMesh = item.GetMesh();
                    if (m_hasOutlines)
                    {
                        m_glovesRenderer.GetComponent<OutlineMesh>().UpdateMesh();
                    }
                    m_hasGloves = true;
                    m_glovesRenderer.gameObject.SetActive(true);
                }
                else
                {
                    m_glovesRenderer.gameObject.SetActive(false);
                    m_hasGloves = false;
                }
                break;
            case CrewEquipmentType.HolsterItem:
                if (!item.IsNoneItem())
                {
                    tex = item.GetTexture();
                    if (tex == null)
                    {
                        tex = item.GetTextureVariant(variantIndex);
                    }
                    m_instancedGearMaterial.SetTexture("_Tex2", tex);
                    m_holsterRenderer.sharedMesh = item.GetMesh();
                    if (m_hasOutlines)
                    {
                        m_holsterRenderer.GetComponent<OutlineMesh>().UpdateMesh();
                    }
                    m_hasHolster = true;
                    m_holsterRenderer.gameObject.SetActive(true);
                }
                else
                {
                    m_holsterRenderer.gameObject.SetActive(false);
                    m_hasHolster = false;
                }
                break;
            case CrewEquipmentType.Boots:
                if (!item.IsNoneItem())
                {
                    tex = item.GetTexture();
                    if (tex == null)
                    {
                        tex = item.GetTextureVariant(variantIndex);
                    }
                    m_instancedGearMaterial.SetTexture("_Tex3", tex);
                    m_bootsRenderer.sharedMesh = item.GetMesh();
                    if (m_hasOutlines)
                    {
                        m_bootsRenderer.GetComponent<OutlineMesh>().UpdateMesh();
                    }
                    m_hasBoots = true;
                    m_bootsRenderer.gameObject.SetActive(true);
                }
                else
                {
                    m_bootsRenderer.gameObject.SetActive(false);
                    m_hasBoots = false;
                }
                break;
        }
    }

    /// <summary>
    /// Calls SetMaterial first because SetItem does not. Each slot is then applied in turn:
    /// clothing, headgear, gloves, holster, boots.
    /// </summary>
    public void SetFromEquipment(CrewEquipmentSetUp equipment)
    {
        SetMaterial();

        m_equipment = equipment;

        CrewEquipmentCatalogueItem item = equipment.GetItem(CrewEquipmentType.Clothing);
        int index = equipment.GetVariantIndex(CrewEquipmentType.Clothing);
        SetItem(item, index);

        item = equipment.GetItem(CrewEquipmentType.Headgear);
        index = equipment.GetVariantIndex(CrewEquipmentType.Headgear);
        SetItem(item, index);

        item = equipment.GetItem(CrewEquipmentType.Gloves);
        index = equipment.GetVariantIndex(CrewEquipmentType.Gloves);
        SetItem(item, index);

        item = equipment.GetItem(CrewEquipmentType.HolsterItem);
        index = equipment.GetVariantIndex(CrewEquipmentType.HolsterItem);
        SetItem(item, index);

        item = equipment.GetItem(CrewEquipmentType.Boots);
        index = equipment.GetVariantIndex(CrewEquipmentType.Boots);
        SetItem(item, index);
    }

    public void SetFromAppearanceSetUp(CharacterAppearanceSetUp appearance)
    {
        // Stored before anything else, because SetModel and SetHair at the end read m_appearance.
        m_appearance = appearance;

        SetMaterial();

        // The skin lookup picks the eye and mouth textures that match the chosen skin colour.
        int skinColourLookUp = appearance.GetSkinColour().GetSkinColourLookUp();
        // The skin texture depends on whether the chosen hair mesh needs a hairline.
        m_instancedMaterial.SetTexture("_Tex1", appearance.GetSkinColour().GetTexture(appearance.GetHairMesh().GetRequiresHairline()));
        m_instancedMaterial.SetTexture("_Tex2", appearance.GetEyeVariant().GetTexture(appearance.GetEyeColour(), skinColourLookUp));
        m_instancedMaterial.SetTexture("_Tex3", appearance.GetMouthVariant().GetTexture(skinColourLookUp));
        m_instancedMaterial.SetTexture("_Tex4", appearance.GetHairColour().GetTexture());
        m_instancedMaterial.SetTexture("_Tex5", appearance.GetFacialHairColour().GetTexture());

        // The same five textures go to the spacesuit copy so the head matches while suited;
        // without spacesuit renderers this rewrites the body copy with the same values.
        m_instancedMaterialSpaceSuit.SetTexture("_Tex1", appearance.GetSkinColour().GetTexture(appearance.GetHairMesh().GetRequiresHairline()));
        m_instancedMaterialSpaceSuit.SetTexture("_Tex2", appearance.GetEyeVariant().GetTexture(appearance.GetEyeColour(), skinColourLookUp));
        m_instancedMaterialSpaceSuit.SetTexture("_Tex3", appearance.GetMouthVariant().GetTexture(skinColourLookUp));
        m_instancedMaterialSpaceSuit.SetTexture("_Tex4", appearance.GetHairColour().GetTexture());
        m_instancedMaterialSpaceSuit.SetTexture("_Tex5", appearance.GetFacialHairColour().GetTexture());

        SetModel();
    }

    /// <summary>
    /// Shows exactly one of the male, female or spacesuit models. When not suited, or when there is
    /// no spacesuit model, m_appearance must be set.
    /// </summary>
    public void SetModel()
    {
        if (!m_inSpaceSuit || m_modelSpaceSuit == null)
        {
            int modelIndex = m_appearance.GetModelType().GetModelIndex();
            // An index of 0 selects the male model; any other value, for example 1, selects the
            // female one.
            if (modelIndex == 0)
            {
                m_modelMale.SetActive(true);
                m_modelFemale.SetActive(false);
            }
            else
            {
                m_modelFemale.SetActive(true);
                m_modelMale.SetActive(false);
            }
            if (m_modelSpaceSuit != null)
            {
                m_modelSpaceSuit.SetActive(false);
            }

            // Restores hair and gear from the flags that SetItem recorded, undoing what the
            // spacesuit branch hid.
            SetHair(m_headgearHidesHair);
            m_headgearRenderer.gameObject.SetActive(m_hasHeadGear);
            m_glovesRenderer.gameObject.SetActive(m_hasGloves);
            m_holsterRenderer.gameObject.SetActive(m_hasHolster);
            m_bootsRenderer.gameObject.SetActive(m_hasBoots);
        }
        else
        {
            m_modelSpaceSuit.SetActive(true);
            m_modelFemale.SetActive(false);
            m_modelMale.SetActive(false);

            m_headgearRenderer.gameObject.SetActive(false);
            m_glovesRenderer.gameObject.SetActive(false);
            m_holsterRenderer.gameObject.SetActive(false);
            m_bootsRenderer.gameObject.SetActive(false);
            // All hair is hidden while suited, but facial hair is still handled as usual inside
            // SetHair.
            SetHair(true);
        }
    }

    /// <summary>
    /// Does nothing until an appearance is set. hideHair controls only the head hair; facial hair
    /// always follows the appearance's mesh.
    /// </summary>
    private void SetHair(bool hideHair)
    {
        if (m_appearance != null)
        {
            Mesh facialHair = m_appearance.GetFacialHairMesh().GetMesh();
            m_facialHairMesh.sharedMesh = facialHair;

            if (facialHair != null)
            {
                if (m_hasOutlines)
                {
                    m_facialHairMesh.GetComponent<OutlineMesh>().UpdateMesh();
                }
                m_facialHairEnable.SetActive(true);
            }
            else
            {
                m_facialHairEnable.SetActive(false);
            }

            if (hideHair)
            {
                m_hairEnable.SetActive(false);
                // The early return leaves the previous hair mesh assigned, only hidden.
                return;
            }

            Mesh hair = m_appearance.GetHairMesh().GetMesh();
            m_hairMesh.sharedMesh = hair;
            if (hair != null)
            {
                if (m_hasOutlines)
                {
                    m_hairMesh.GetComponent<OutlineMesh>().UpdateMesh();
                }
                m_hairEnable.SetActive(true);
            }
            else
            {
                m_hairEnable.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Right returns the right-hand transform; every other hand value returns the left one.
    /// </summary>
    public Transform GetHoldItemTransform(CarryableItem.CarryingHand hand)
    {
        if (hand == CarryableItem.CarryingHand.Right)
        {
            return m_holdItemTransform;
        }
        return m_holdItemTransformLeft;
    }

    private void OnEnable()
    {
        // Battlestation mode tints once with the fixed outside colours instead of following room
        // lighting each frame.
        if (m_battlestationMode)
        {
            Color rimColor = m_outsideRimColor;
            Color highlightColor = m_outsideHighlightColor;
            Color shadowColor = m_outsideShadowColor;
            SetMaterial();
            if (!rimColor.FastEquals(m_previousColorRim))
            {
                m_instancedMaterial.SetColor("_RimColor", rimColor);
                m_instancedMaterialSpaceSuit.SetColor("_RimColor", rimColor);
                m_instancedGearMaterial.SetColor("_RimColor", rimColor);
                this.m_previousColorRim = rimColor;
            }
            if (!highlightColor.FastEquals(m_previousColorHighlight))
            {
                m_instancedMaterialSpaceSuit.SetColor("_HighlightColor", highlightColor);
                // The body highlight is dimmed by charring; with a charred amount of 0.25, a
                // highlight of 0.5 becomes 0.5 × 0.75 = 0.375 per channel.
                m_instancedMaterial.SetColor("_HighlightColor", highlightColor * (1f - m_charredAmount));
                m_instancedGearMaterial.SetColor("_HighlightColor", highlightColor);
                m_previousColorHighlight = highlightColor;
            }
            if (!shadowColor.FastEquals(m_previousColorShadow))
            {
                m_instancedMaterial.SetColor("_ShadowColor", shadowColor);
                m_instancedMaterialSpaceSuit.SetColor("_ShadowColor", shadowColor);
                m_instancedGearMaterial.SetColor("_ShadowColor", shadowColor);
                this.m_previousColorShadow = shadowColor;
            }
        }
        else
        {
            // Outside battlestation mode, Tick runs through UpdateList from here until OnDisable
            // removes it again.
            UpdateList.RegisterLateUpdate(this);
        }
    }

    private void OnDisable()
    {
        if (!m_battlestationMode)
        {
            // Mirrors OnEnable, so only the registered, non-battlestation case is deregistered.
            UpdateList.DeregisterLateUpdate(this);
        }
    }

    /// <summary>
    /// Refreshes the lighting colours from the current room. Without a movement controller nothing
    /// is written and the last colours stay.
    /// </summary>
    public void Tick()
    {
        if (m_avatar.GetMovementController() != null)
        {
            ShipRoomArea room = m_avatar.GetMovementController().GetRoomArea();
            Color rimColor = m_outsideRimColor;
            Color highlightColor = m_outsideHighlightColor;
            Color shadowColor = m_outsideShadowColor;
            SetMaterial();
            // With no room, the outside colours apply, as in open space.
            if (room != null)
            {
                rimColor = room.GetEmissiveLighting();
                highlightColor = room.GetHighlightLighting();
                shadowColor = room.GetShadowLighting();
            }
            if (!rimColor.FastEquals(m_previousColorRim))
            {
                m_instancedMaterial.SetColor("_RimColor", rimColor);
                m_instancedMaterialSpaceSuit.SetColor("_RimColor", rimColor);
                m_instancedGearMaterial.SetColor("_RimColor", rimColor);
                this.m_previousColorRim = rimColor;
            }
            if (!highlightColor.FastEquals(m_previousColorHighlight))
            {
                m_instancedMaterialSpaceSuit.SetColor("_HighlightColor", highlightColor);
                m_instancedMaterial.SetColor("_HighlightColor", highlightColor * (1f - m_charredAmount));
                m_instancedGearMaterial.SetColor("_HighlightColor", highlightColor);
                m_previousColorHighlight = highlightColor;
            }
            if (!shadowColor.FastEquals(m_previousColorShadow))
            {
                m_instancedMaterial.SetColor("_ShadowColor", shadowColor);
                m_instancedMaterialSpaceSuit.SetColor("_ShadowColor", shadowColor);
                m_instancedGearMaterial.SetColor("_ShadowColor", shadowColor);
                this.m_previousColorShadow = shadowColor;
            }
        }
    }
}
