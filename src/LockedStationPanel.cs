/*
 * A station panel whose SetUpInternal override is empty, so it ignores the character and station
 * it is given.
 */
using UnityEngine;

public class LockedStationPanel : StationPanel
{
    protected override void SetUpInternal(CharacterAvatar forCharacter, Station forStation)
    {
    }
}
