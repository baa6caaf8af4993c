/*
 * Holds a ship's upgrade data, its only field written to JSON.
 */
using Newtonsoft.Json;
using UnityEngine;

[JsonObject(MemberSerialization = MemberSerialization.OptIn)]
public class ShipData{
    [JsonProperty]
    private ShipUpgradeData m_upgrades;
}
