/*
 * Manages an item that can be carried in a character's hand, stored on an equipment rack, or left
 * loose on or off the ship, moving between the LooseItem, OnRack and Carried states. A pick-up
 * arrives through the interaction contract. Drop, SetInstantDropped and PutOnRack return the item
 * to a loose or racked pose, and each of them reparents the root transform and repositions the
 * inner hover transform. While enabled, the item is registered for fixed updates, and Tick makes
 * loose items drift in space, pulls them toward a purge point, or animates them settling to the
 * floor or floating when gravity is off. CarryableItemTrigger feeds in room-area and door contact,
 * and LateUpdate copies the current room's lighting into the renderer's property block.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarryableItem : InteractiveItem, UpdateList.ManualUpdateable
{
    [SerializeField] string m_carryableItemPanel = "CarryableItemPanelGeneric";

    [SerializeField] Renderer m_renderer = null;
    [SerializeField] Rigidbody m_rigidBody = null;
    /// <summary>
    /// Object that is switched on only while physics is enabled; SetPhysicsEnabled toggles it
    /// together with the rigidbody's kinematic flag.
    /// </summary>
    [SerializeField] GameObject m_physicsEnabledTransform = null;
    /// <summary>
    /// Inner transform moved relative to the root: it is offset for hand or rack attachment,
    /// animated while settling after a drop, and bobbed and spun when gravity is off.
    /// </summary>
    [SerializeField] Transform m_hoverWithinCylinderTransform = null;

    /// <summary>
    /// Local height that the hover transform settles to after a drop while gravity is on.
    /// </summary>
    [SerializeField] float m_normalHeight;
    /// <summary>
    /// Lower and upper bounds of the sine bob used when gravity is off.
    /// </summary>
    [SerializeField] float m_noGravityHeightMin;
    [SerializeField] float m_noGravityHeightMax;
    [SerializeField] float m_colliderHeight = 1.4f;

    public event System.Action<CharacterAvatar> OnPickUp;
    public event System.Action<CharacterAvatar> OnDrop;

    [SerializeField] CarryableItemCategory m_category;
    [SerializeField] Transform m_handOffsetTransform = null;
    [SerializeField] Transform m_rackAttackTransform = null;

    [SerializeField] float m_vacuumSpeed;

    [SerializeField] TractorBeamGrabbableObject m_tractorBeamObject = null;

    [SerializeField] GameObject m_turnOffHierarchyWhenCarried = null;

    [SerializeField] ShipUpgradeSpawnedBySystem m_spawnedBySystem = null;

    /// <summary>
    /// Seconds since the current drop or gravity restore; it drives the settling curves and, with
    /// gravity off, the phase of the hover bob.
    /// </summary>
    float m_t = 0f;
    /// <summary>
    /// Rack slot holding this item, or null when the item is carried or loose.
    /// </summary>
    EquipmentRack.EquipmentRackSlot m_currentSlot = null;
    /// <summary>
    /// Latest external door that the trigger touched; Tick detaches the item once that door is
    /// open.
    /// </summary>
    ShipExternalDoor m_externalDoorCollision = null;
    /// <summary>
    /// Hover transform's local pose captured when a drop starts or gravity returns, used as the
    /// starting point of the settling animation.
    /// </summary>
    Vector3 m_originalLocalPosition = Vector3.zero;
    Quaternion m_originalLocalRotation;

    /// <summary>
    /// Room areas the trigger is currently inside, in entry order; the last one counts as the
    /// current room.
    /// </summary>
    List<ShipRoomArea> m_allShipRoomAreas = new List<ShipRoomArea>();

    [SerializeField] Vector3 m_dropRotationEuler;
    [SerializeField] Color m_outsideRimColor = Color.white;
    [SerializeField] Color m_outsideHighlightColor = new Color(0.5f, 0.5f, 0.5f);
    [SerializeField] Color m_outsideShadowColor = new Color(0f, 0.2f, 0.2f);
    [SerializeField] GameObject m_itemDroppedOnBoardHierarchy = null;
    [SerializeField] AnimationCurve m_yDropCurve;
    /// <summary>
    /// Fraction of m_dropBounceTime at which the settle rotation reaches m_dropRotationEuler.
    /// </summary>
    [SerializeField] float m_rotationCompleteAt;
    [SerializeField] float m_dropBounceTime;
    [SerializeField] GameObject m_softColliderHierarchy = null;

    [SerializeField] HintArrowNamedPointable m_namedPointable = null;
    [SerializeField] BalanceReactionInfluencer m_balance = null;

    [SerializeField] bool m_useBalance = false;
    [SerializeField] CarryingHand m_carryingHand = CarryingHand.Right;

    [SerializeField] string m_iconName;
    [SerializeField] int m_textureOffset = 0;

    [SerializeField] FlashManager m_flashManager = null;
    [SerializeField] Material m_sharedMaterial = null;

    Material m_instancedMaterial;

    /// <summary>
    /// Single shared option that GetInteraction returns whenever pick-up is allowed.
    /// </summary>
    private InteractionOption m_getInteraction = new InteractionOption(true);

    public enum CarryableItemCategory
    {
        ProjectileWeapon,
        FireExtinguisher,
        MedicalKit,
        SpaceSuit
    }

    /// <summary>
    /// Localised name computed on the first GetItemName call and reused afterwards.
    /// </summary>
    private ProcessedLanguageData.ProcessedString m_cachedName = null;
    /// <summary>
    /// Last colours written to the property block, so LateUpdate marks the block changed only when
    /// a colour differs.
    /// </summary>
    private Color m_previousColorRim;
    private Color m_previousColorHighlight;
    private Color m_previousColorShadow;

    private CarryableState m_currentState = CarryableState.LooseItem;

    private bool m_physicsCurrentlyEnabled = false;
    private bool m_detachedFromShip = false;
    private bool m_softColliderEnabled = false;

    /// <summary>
    /// Guards registration with the ship systems, so the registration body runs once and OnDestroy
    /// only deregisters what was registered.
    /// </summary>
    private bool m_registeredAsSpawnedInMission = false;

    /// <summary>
    /// Hand the item currently sits in, which can differ from m_carryingHand after SetHandOverride.
    /// </summary>
    private CarryingHand m_currentCarryingHand;

    public enum CarryableState
    {
        LooseItem,
        OnRack,
        Carried
    }

    public enum CarryingHand
    {
        Right,
        Left
    }

    public override void Awake()
    {
        base.Awake();

        // The physics flag starts false, so this call takes effect: the rigidbody becomes
        // non-kinematic and the physics hierarchy turns on.
        SetPhysicsEnabled(true);

        if(m_tractorBeamObject != null)
        {
            m_tractorBeamObject.OnTractorBeamGrab += OnTractorBeamGrab;
            m_tractorBeamObject.OnTractorBeamRelease += OnTractorBeamRelease;
        }
    }

    /// <summary>
    /// Registers with the ship systems, subscribes to gravity restoration, names the hint pointable
    /// from the ship's next equipment index, and applies the shared material with this item's
    /// texture index offset; repeated calls do nothing.
    /// </summary>
    public void RegisterSpawnedInMission()
    {
        if(m_registeredAsSpawnedInMission == false)
        {
            m_registeredAsSpawnedInMission = true;

            JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().RegisterCarryable(this);
            JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetGravityGenerator().OnGravityRestored += RestoreGravity;

            SetPointableName(JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetAndIncreaseEquipmentIndex());
            m_renderer.sharedMaterial = m_sharedMaterial;
            m_flashManager.GetMaterialPropertyBlock().SetInt("_TexIndexOffset", m_textureOffset);
            m_flashManager.SetPropertyBlockChanged();
        }
    }

    public string GetIcon()
    {
        return m_iconName;
    }

    /// <summary>
    /// Takes the hover transform's current local pose as the start of the settle and restarts its
    /// timer, so Tick replays the settle from wherever the item floated to.
    /// </summary>
    void RestoreGravity()
    {
        m_originalLocalPosition = m_hoverWithinCylinderTransform.localPosition;
        m_originalLocalRotation = m_hoverWithinCylinderTransform.localRotation;
        m_t = 0f;
    }

    /// <summary>
    /// Looks up the title text for the category once and caches it; a category outside the four
    /// cases leaves the cache null, so the lookup repeats and null is returned.
    /// </summary>
    public ProcessedLanguageData.ProcessedString GetItemName()
    {
        if(m_cachedName == null)
        {
            switch(m_category)
            {
                case CarryableItemCategory.FireExtinguisher:
                    m_cachedName = JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("carryableitem_panel_extinguisher_title").GetProcessed();
                    break;
                case CarryableItemCategory.MedicalKit:
                    m_cachedName = JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("carryableitem_panel_medpack_title").GetProcessed();
                    break;
                case CarryableItemCategory.ProjectileWeapon:
                    m_cachedName = JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("carryableitem_panel_phaserifle_title").GetProcessed();
                    break;
                case CarryableItemCategory.SpaceSuit:
                    m_cachedName = JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("carryableitem_panel_spacesuit_title").GetProcessed();
                    break;
            }
        }

        return m_cachedName;
    }

    /// <summary>
    /// Names the pointable with a category prefix plus the index, so index 3 on a medical kit gives
    /// MEDICALKIT3; any other category leaves the name unchanged.
    /// </summary>
    public void SetPointableName(int index)
    {
        switch(m_category)
        {
            case CarryableItemCategory.FireExtinguisher:
                m_namedPointable.SetName("EXTINGUISHER" + index);
                break;
            case CarryableItemCategory.MedicalKit:
                m_namedPointable.SetName("MEDICALKIT" + index);
                break;
            case CarryableItemCategory.ProjectileWeapon:
                m_namedPointable.SetName("PHASERIFLE" + index);
                break;
            case CarryableItemCategory.SpaceSuit:
                m_namedPointable.SetName("SPACESUIT" + index);
                break;
        }
    }

    /// <summary>
    /// Undoes the mission registration and the gravity subscription, but only when that
    /// registration happened.
    /// </summary>
    public void OnDestroy()
    {
        if(m_registeredAsSpawnedInMission)
        {
            JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().DeregisterCarryable(this);
            JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetGravityGenerator().OnGravityRestored -= RestoreGravity;
        }
    }

    /// <summary>
    /// An item spawned by an upgrade system starts on that system's equipment rack; outside a
    /// mission the component is disabled, which removes it from fixed updates through OnDisable and
    /// stops LateUpdate.
    /// </summary>
    void Start()
    {
        ShipUpgradeSystemReference systemRef = m_spawnedBySystem.GetSpawnedBySystem();
        if(systemRef != null)
        {
            systemRef.GetComponent<EquipmentRack>().StoreItemOnRack(this, null);
            if(systemRef.IsSpawnedInMission())
            {
                RegisterSpawnedInMission();
            }
            else
            {
                enabled = false;
            }
        }

        if(m_useBalance)
        {
            m_balance.SetDifficultyValue(-1f);
        }
    }

    public override InteractionPosition GetInteractionStartPosition()
    {
        // A racked item is reached from its rack's interaction start position rather than its own.
        if(m_currentState == CarryableState.OnRack)
        {
            return m_currentSlot.m_parentRack.GetInteractionStartPosition();
        }

        return base.GetInteractionStartPosition();
    }

    public CarryableItem.CarryableItemCategory GetItemCategory()
    {
        return m_category;
    }

    public string GetUIPanelReference()
    {
        return m_carryableItemPanel;
    }

    public override InteractionOption GetInteraction(CharacterAvatar forCharacter)
    {
        // Pick-up is offered only when the item isn't already carried, is still on the ship, the
        // character isn't evacuating, and the tutorial settings don't block equipment racks; a
        // null result means no interaction.
        if(m_currentState != CarryableState.Carried
            && m_detachedFromShip == false
            && forCharacter.GetInMissionController().GetShouldEvacuate() == false
            && JalreFen.Singleton<GameFeatureBlockSettings>.Instance.GetTutorialBlockSettingDetails().m_blockEquipmentRacks == false)
        {
            return m_getInteraction;
        }

        return null;
    }

    /// <summary>
    /// Frees any rack slot and refreshes the rack, then parents the root to the hand's hold
    /// transform. It applies the inverse of the hand-offset transform's local rotation to the root
    /// and the negated offset position to the hover transform.
    /// </summary>
    public void SetCarriedState(CharacterGraphics cg)
    {
        SetPhysicsEnabled(false);
        
        if(m_currentSlot != null)
        {
            m_currentSlot.m_currentlyStoredItem = null;
            m_currentSlot.m_parentRack.UpdateRackSlots();
            m_currentSlot = null;
        }

        transform.parent = cg.GetHoldItemTransform(m_carryingHand);
        m_currentCarryingHand = m_carryingHand;
        
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.Inverse(m_handOffsetTransform.localRotation);

        m_hoverWithinCylinderTransform.localPosition = -m_handOffsetTransform.localPosition;
        m_hoverWithinCylinderTransform.localRotation = Quaternion.identity;

        // Hierarchy hidden while carried; PutOnRack and Drop turn it back on.
        if(m_turnOffHierarchyWhenCarried != null)
        {
	        m_turnOffHierarchyWhenCarried.SetActive(false);
        }
    }

    /// <summary>
    /// Returns a carried item to its configured hand after an override; the hover offset set at
    /// pick-up is left as is.
    /// </summary>
    public void SetHandToDefault(CharacterGraphics cg)
    {
        if(m_currentState == CarryableState.Carried && m_currentCarryingHand != m_carryingHand)
        {
	        transform.parent = cg.GetHoldItemTransform(m_carryingHand);
	        m_currentCarryingHand = m_carryingHand;
	        
	        transform.localPosition = Vector3.zero;
	        transform.localRotation = Quaternion.Inverse(m_handOffsetTransform.localRotation);
        }
    }

    /// <summary>
    /// Moves a carried item to the given hand, and does nothing when the item is not carried or is
    /// already in that hand.
    /// </summary>
    public void SetHandOverride(CharacterGraphics cg, CarryingHand hand)
    {
        if(m_currentState == CarryableState.Carried && m_currentCarryingHand != hand)
        {
	        transform.parent = cg.GetHoldItemTransform(hand);
	        m_currentCarryingHand = hand;
	        
	        transform.localPosition = Vector3.zero;
	        transform.localRotation = Quaternion.Inverse(m_handOffsetTransform.localRotation);
        }
    }

    public override void FinishContractInternal(InteractionContract ic, InteractionPosition ip)
    {
        SetPhysicsEnabled(false);

        // Swap case: taking an item from a rack while already holding one drops the held item and
        // stores it in the freed slot.
        if(m_currentSlot != null && ic.m_forCharacter.GetInMissionController().GetCurrentCarriedItem() != null)
        {
            CarryableItem existingItem = ic.m_forCharacter.GetInMissionController().GetCurrentCarriedItem();
            ic.m_forCharacter.GetInMissionController().DropItem();
            m_currentSlot.m_currentlyStoredItem = existingItem;
            existingItem.PutOnRack(m_currentSlot);
            // Clearing the slot here stops SetCarriedState from emptying the slot, which now holds
            // the swapped item.
            m_currentSlot = null;
        }

        ic.m_forCharacter.GetInMissionController().PickUpItem(this);
        // Carried is set before OnPickUp fires, and from then on GetInteraction stops offering
        // pick-up.
        m_currentState = CarryableState.Carried;

        
        SetCarriedState(ic.m_forCharacter.GetCharacterGraphics());
        m_itemDroppedOnBoardHierarchy.SetActive(false);

        OnPickUp?.Invoke(ic.m_forCharacter);
    }

    /// <summary>
    /// Mirrors SetCarriedState using the rack attach transform; the slot's own stored-item field is
    /// not written here.
    /// </summary>
    public void PutOnRack(EquipmentRack.EquipmentRackSlot ers)
    {
        SetPhysicsEnabled(false);
        m_currentSlot = ers;
        transform.parent = ers.m_position;
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.Inverse(m_rackAttackTransform.localRotation);
        
        m_hoverWithinCylinderTransform.localPosition = -m_rackAttackTransform.localPosition;
        m_hoverWithinCylinderTransform.localRotation = Quaternion.identity;
        m_currentState = CarryableState.OnRack;

        m_itemDroppedOnBoardHierarchy.SetActive(false);

        if(m_turnOffHierarchyWhenCarried != null)
        {
	        m_turnOffHierarchyWhenCarried.SetActive(true);
	    }
    }

    /// <summary>
    /// Returns the most recently entered area still occupied, or null when the item is outside all
    /// areas; entering A then B gives B, and leaving B gives A again.
    /// </summary>
    public ShipRoomArea GetRoomArea()
    {
        if(m_allShipRoomAreas.Count == 0)
        {
            return null;
        }

        return m_allShipRoomAreas[m_allShipRoomAreas.Count - 1];
    }

    public void EnterArea(ShipRoomArea sra)
    {
        m_allShipRoomAreas.Add(sra);
    }

    public void LeaveArea(ShipRoomArea sra)
    {
        // Remove drops only the first matching entry, so an area entered twice needs two exits.
        m_allShipRoomAreas.Remove(sra);
    }

    public void ExternalDoorCollision(ShipExternalDoor sde)
    {
        m_externalDoorCollision = sde;
    }

    public void ExternalDoorCollisionEnd(ShipExternalDoor sde)
    {
        // Contact is cleared only when the ending door is the recorded one, so leaving an older
        // door keeps a newer contact.
        if(m_externalDoorCollision == sde)
        {
            m_externalDoorCollision = null;
        }
    }

    void OnTractorBeamGrab()
    {
        // A tractor-beam grab stops motion and turns off both physics and the soft collider.
        m_rigidBody.velocity = Vector3.zero;
        SetPhysicsEnabled(false);
        SetSoftColliderEnabled(false);
    }

    void OnTractorBeamRelease(bool isInShip)
    {
        // Released inside the ship, the item reattaches; released outside, it takes the ship's
        // velocity and so starts stationary relative to the moving ship.
        if(isInShip)
        {
            if(m_useBalance)
            {
                m_balance.SetDifficultyValue(-1f);
            }

            AttachToShip();
            SetPhysicsEnabled(true);
        }
        else
        {
            if(m_useBalance)
            {
                m_balance.SetDifficultyValue(0f);
            }

            SetPhysicsEnabled(true);
            m_rigidBody.velocity = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetMotionController().GetVelocity();
        }
    }

    public bool IsDetatchedFromShip()
    {
        return m_detachedFromShip;
    }

    public override void OnEnable()
    {
        base.OnEnable();
        
        // While enabled, the item is registered for fixed updates through UpdateList.
        UpdateList.RegisterFixedUpdate(this);
    }

    public override void OnDisable()
    {
        base.OnDisable();
        
        UpdateList.DeregisterFixedUpdate(this);
    }

    public void Tick()
    {
        // An open external door that the item touches pushes it off the ship; this check runs even
        // with physics off.
        if(m_externalDoorCollision != null && m_externalDoorCollision.IsOpen())
        {
            DetachFromShip();
        }

        if(m_physicsCurrentlyEnabled)
        {
            if(m_detachedFromShip)
            {
                // Damps velocity by a quarter per second; with deltaTime 0.02 the factor is 0.005,
                // so a speed of 10 becomes 9.95.
                m_rigidBody.velocity -= m_rigidBody.velocity * Mathf.Clamp01(0.25f * Time.deltaTime);

                Vector3 currentVelocity = m_rigidBody.velocity;

                // Below speed 1, a drifting item stops simulating and switches to its soft
                // collider.
                if(currentVelocity.magnitude < 1f)
                {
                    SetPhysicsEnabled(false);
                    SetSoftColliderEnabled(true);
                }
            }
            else
            {
                // In a purging room, the item is moved directly along the ship's nav mesh toward
                // the pull position instead of by forces.
                if(GetRoomArea() != null && GetRoomArea().GetAtmosphere().IsPurgingObjects())
                {
                    Vector3 purgePos = GetRoomArea().GetAtmosphere().GetPullToPosition();
                    Vector3 localPurgePosition = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().WorldToNavMeshPoint(purgePos);
                    Vector3 localPos = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().WorldToNavMeshPoint(transform.position);
                    // Height is flattened so the path query starts at floor level.
                    localPos.y = 0f;

                    UnityEngine.AI.NavMeshPath calculatePath = new UnityEngine.AI.NavMeshPath();
                    UnityEngine.AI.NavMesh.CalculatePath(localPos, localPurgePosition, int.MaxValue, calculatePath);

                    Vector3 velocity = Vector3.zero;

                    if(calculatePath.corners.Length > 0)
                    {
                        // Heads for the first path corner more than 0.2 away on the horizontal
                        // plane, since the first corner is the start point itself; with no such
                        // corner the velocity stays zero and the item stays put.
                        foreach(var corner in calculatePath.corners)
                        {
                            Vector3 directionToCorner = corner - localPos;
                            directionToCorner.y = 0f;

                            if(directionToCorner.magnitude > 0.2f)
                            {
                                velocity = (JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().NavMeshDirectionToWorldDirection(directionToCorner.normalized) * m_vacuumSpeed);
                                break;
                            }
                        }
                    }

                    // Transform and rigidbody are both moved to the same new position.
                    var oldPosition = transform.position;
                    var addend = FastVectors.Multiply(velocity, Time.deltaTime);
                    Vector3 newPosition = FastVectors.Add(oldPosition, in addend);
                    transform.position = newPosition;
                    m_rigidBody.MovePosition(newPosition);
                }
                else
                {
                    // Accelerates the item along the ship's own down direction, converted from nav
                    // mesh space.
                    m_rigidBody.AddForce(JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().NavMeshDirectionToWorldDirection(Vector3.down) * 9.8f * Time.deltaTime, ForceMode.Acceleration);

                    // Gravity on: with m_dropBounceTime 0.5 and m_t 0.25, x and z are halfway to
                    // the root by SmoothStep. A curve value of 1 keeps the start height and 0
                    // gives m_normalHeight. Rotation completes at m_rotationCompleteAt times
                    // m_dropBounceTime, for example 0.5 × 0.5 = 0.25 s.
                    if(JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetGravityGenerator().WasGravityOnLastFrame())
                    {
                        float x = Mathf.SmoothStep(m_originalLocalPosition.x, 0f, m_t / m_dropBounceTime);
                        float y = Mathf.Lerp(m_originalLocalPosition.y, m_normalHeight, 1f - m_yDropCurve.Evaluate(m_t / m_dropBounceTime));
                        float z = Mathf.SmoothStep(m_originalLocalPosition.z, 0f, m_t / m_dropBounceTime);

                        m_t += Time.deltaTime;

                        // The dropped-on-board marker follows the item horizontally, just above
                        // the floor.
                        m_itemDroppedOnBoardHierarchy.transform.localPosition = new Vector3(x, 0.01f, z);
                        m_hoverWithinCylinderTransform.localPosition = new Vector3(x, y, z);
                        m_hoverWithinCylinderTransform.localRotation = Quaternion.Lerp(m_originalLocalRotation, Quaternion.Euler(m_dropRotationEuler), m_t / (m_rotationCompleteAt * m_dropBounceTime));
                    }
                    else
                    {
                        // Gravity off: the target height swings between min and max with the sine
                        // of m_t (m_t = π/2 gives the max). The hover closes a deltaTime fraction
                        // of the gap each tick and tumbles at fixed rates per axis.
                        m_t += Time.deltaTime;

                        Vector3 targetPosition = Vector3.zero;
                        targetPosition.y = Mathf.Lerp(m_noGravityHeightMin, m_noGravityHeightMax, 0.5f + Mathf.Sin(m_t) * 0.5f);

                        m_hoverWithinCylinderTransform.localPosition += (targetPosition - m_hoverWithinCylinderTransform.localPosition) * Time.deltaTime;
                        m_hoverWithinCylinderTransform.Rotate(Time.deltaTime * 8f, Time.deltaTime * 9.3f, Time.deltaTime * 13.4f);
                    }
                }
            }
        }
    }

    void LateUpdate()
    {
        // Outside colours apply whenever the item is in no room area.
        Color rimColor = m_outsideRimColor;
        Color highlightColor = m_outsideHighlightColor;
        Color shadowColor = m_outsideShadowColor;

        if(GetRoomArea() != null)
        {
            rimColor = GetRoomArea().GetEmissiveLighting();
            highlightColor = GetRoomArea().GetHighlightLighting();
            shadowColor = GetRoomArea().GetShadowLighting();
        }

        // Each colour is written and the block flagged only on change, so an unchanged room causes
        // no property updates.
        if(rimColor.FastEquals(m_previousColorRim) == false)
        {
            m_flashManager.GetMaterialPropertyBlock().SetColor("_RimColorPRD", rimColor);
            m_flashManager.SetPropertyBlockChanged();
            m_previousColorRim = rimColor;
        }

        if(highlightColor.FastEquals(m_previousColorHighlight) == false)
        {
            m_flashManager.GetMaterialPropertyBlock().SetColor("_HighlightColorPRD", highlightColor);
            m_flashManager.SetPropertyBlockChanged();
            m_previousColorHighlight = highlightColor;
        }

        if(shadowColor.FastEquals(m_previousColorShadow) == false)
        {
            m_flashManager.GetMaterialPropertyBlock().SetColor("_ShadowColorPRD", shadowColor);
            m_flashManager.SetPropertyBlockChanged();
            m_previousColorShadow = shadowColor;
        }
    }

    /// <summary>
    /// Marks the item as off the ship; a loose item also hides its on-board marker, moves under the
    /// area's spawning hierarchy and becomes tractor-grabbable, while a carried or racked item only
    /// changes the flag.
    /// </summary>
    void DetachFromShip()
    {
        if(m_useBalance)
        {
            m_balance.SetDifficultyValue(0f);
        }

        m_detachedFromShip = true;

        if(m_currentState == CarryableState.LooseItem)
        {
            m_itemDroppedOnBoardHierarchy.SetActive(false);
            transform.parent = JalreFen.Singleton<AreaManager>.Instance.GetCurrentSpawningHierarchy(true);

            m_tractorBeamObject.SetGrabbable(true, true);
        }
    }

    /// <summary>
    /// Reverse of DetachFromShip: a loose item returns under the ship's loose-items transform,
    /// stops, and can no longer be tractor-beamed.
    /// </summary>
    void AttachToShip()
    {
        if(m_useBalance)
        {
            m_balance.SetDifficultyValue(-1f);
        }

        m_detachedFromShip = false;

        if(m_currentState == CarryableState.LooseItem)
        {
            m_itemDroppedOnBoardHierarchy.SetActive(true);
            transform.parent = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetLooseItemsTransform();
            m_rigidBody.velocity = Vector3.zero;

            m_tractorBeamObject.SetGrabbable(false, false);
        }
    }

    /// <summary>
    /// Acts only on a change. Turning off makes the rigidbody kinematic, zeroes its velocity and
    /// sleeps it; turning on wakes it before zeroing velocity, so it restarts from rest.
    /// </summary>
    void SetPhysicsEnabled(bool enabled)
    {
        if(m_physicsCurrentlyEnabled != enabled)
        {
            m_physicsCurrentlyEnabled = enabled;

            if(m_physicsCurrentlyEnabled == false)
            {
                m_physicsEnabledTransform.SetActive(false);
                m_rigidBody.isKinematic = true;
                m_rigidBody.velocity = Vector3.zero;
                m_rigidBody.Sleep();
            }
            else
            {
                m_physicsEnabledTransform.SetActive(true);
                m_rigidBody.isKinematic = false;
                m_rigidBody.WakeUp();
                m_rigidBody.velocity = Vector3.zero;
            }
        }
    }

    /// <summary>
    /// Toggles the soft collider hierarchy only on change; Tick enables it when a drifting item
    /// comes to rest, and a tractor grab disables it.
    /// </summary>
    void SetSoftColliderEnabled(bool enabled)
    {
        if(m_softColliderEnabled != enabled)
        {
            m_softColliderEnabled = enabled;
            m_softColliderHierarchy.SetActive(m_softColliderEnabled);
        }
    }

    /// <summary>
    /// Drops the item in place without a character; AttachToShip clears the detached flag, so the
    /// item always snaps to the grid square beneath it and starts the settle.
    /// </summary>
    public void SetInstantDropped()
    {
        SetPhysicsEnabled(true);

        m_currentState = CarryableState.LooseItem;
        AttachToShip();

        if(m_detachedFromShip == false)
        {
            m_t = 0f;
            Vector3 worldPos = m_hoverWithinCylinderTransform.position;
            Quaternion worldRot = m_hoverWithinCylinderTransform.rotation;

            var gridSquare = JalreFen.Singleton<OnBoardCombatShipTacticalGrid>.Instance.GetGridSquare(JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().WorldToNavMeshPoint(transform.position));

            transform.parent = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetLooseItemsTransform();
            transform.localPosition = new Vector3(gridSquare.m_shipLocalCentrePosition.x, 0f, gridSquare.m_shipLocalCentrePosition.z);
            transform.localRotation = Quaternion.identity;
            m_hoverWithinCylinderTransform.SetPositionAndRotation(worldPos, worldRot);
            m_originalLocalPosition = m_hoverWithinCylinderTransform.localPosition;
            m_originalLocalRotation = m_hoverWithinCylinderTransform.localRotation;
        }
    }

    public void Drop(CharacterAvatar ca)
    {
        SetPhysicsEnabled(true);

        m_currentState = CarryableState.LooseItem;

        OnBoardCombatShipTacticalGrid.ShipGridSquare closest = null;
        float distance = 0f;

        // Among squares in line of sight of the character's square, picks the one whose centre is
        // nearest the nav agent, so distances 1.2 and 0.7 select the 0.7 square.
        foreach(var gridSquare in ca.GetSelfTarget().GetCurrentGridSquare().m_lineOfSightToThisPositions)
        {
            var thisGridSquare = JalreFen.Singleton<OnBoardCombatShipTacticalGrid>.Instance.GetGridSquare(gridSquare.x, gridSquare.y);
            var thisDistance = (thisGridSquare.m_shipLocalCentrePosition - ca.GetMovementController().GetNavMeshAgentPosition()).magnitude;

            if(closest == null || thisDistance < distance)
            {
                closest = thisGridSquare;
                distance = thisDistance;
            }
        }

        // With no room or no candidate square, the item goes off the ship; dropped from an
        // external ladder, it gets 5 units per second along the ship's up plus the ship's
        // velocity.
        if(GetRoomArea() == null || closest == null)
        {
            DetachFromShip();
            if(ca.GetMovementController().GetCurrentMovementMode() == CharacterMovementController.MovementMode.ExternalLaddering)
            {
                m_rigidBody.velocity = (5f * JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().transform.up)
                + JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetMotionController().GetVelocity();                
            }
        }
        else
        {
            AttachToShip();
        }

        // The root moves to the chosen square's centre at floor height while the hover keeps its
        // world pose, so nothing jumps; that local pose becomes the start Tick animates back
        // toward the root.
        if(m_detachedFromShip == false)
        {
            m_t = 0f;
            Vector3 worldPos = m_hoverWithinCylinderTransform.position;
            Quaternion worldRot = m_hoverWithinCylinderTransform.rotation;

            transform.parent = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetLooseItemsTransform();
            transform.localPosition = new Vector3(closest.m_shipLocalCentrePosition.x, 0f, closest.m_shipLocalCentrePosition.z);
            transform.localRotation = Quaternion.identity;
            m_hoverWithinCylinderTransform.SetPositionAndRotation(worldPos, worldRot);
            m_originalLocalPosition = m_hoverWithinCylinderTransform.localPosition;
            m_originalLocalRotation = m_hoverWithinCylinderTransform.localRotation;
        }

        // Listeners run after placement, so they see the final parent, state and detach flag.
        OnDrop?.Invoke(ca);

        if(m_turnOffHierarchyWhenCarried != null)
        {
	        m_turnOffHierarchyWhenCarried.SetActive(true);
        }
    }
}
