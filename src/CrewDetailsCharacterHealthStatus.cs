/*
 * Drives three stacked progress bars from the avatar's health state every frame. Health fills
 * first, oxygen damage stacks on top of it, and radiation damage stacks on top of both. SetUp must
 * run before the first Update, because Update reads the stored avatar.
 */
using JalreFen;
using GarvoFen;
using UnityEngine;

public class CrewDetailsCharacterHealthStatus : MonoBehaviour
{
    [SerializeField]
    IProgressBar m_healthBar;
    [SerializeField]
    IProgressBar m_radiationBar;
    [SerializeField]
    IProgressBar m_oxygenBar;

    CharacterAvatar m_avatar;

    public virtual void SetUp ( CharacterAvatar avatar)
    {
        m_avatar = avatar;
    }

    public virtual void Update()
    {
        var state = m_avatar.GetHealthState();

        float healthCurrent = state.GetCurrentHealthTotal();
        float rad = state.GetRadiationDamage();
        float ox = state.GetOxygenDamage();
        float max = state.GetMaxHealth();

        // Oxygen is trimmed first, then radiation gets what room is left below max. For example,
        // with max 100, health 70, oxygen 40 and radiation 20, oxygen becomes 30 and radiation
        // becomes 0.
        if (healthCurrent + ox > max)
            ox = max - healthCurrent;

        if (healthCurrent + ox + rad > max)
            rad = max - (healthCurrent + ox);


        // Any state other than Normal empties all three bars, whatever the damage values are.
        if (state.GetCurrentState() == CharacterHealthState.CharacterState.Normal)
        {
            m_healthBar.SetValue(healthCurrent / max);
            m_oxygenBar.SetValue((healthCurrent + ox) / max);
            m_radiationBar.SetValue((healthCurrent + ox + rad) / max);
        }
        else
        {
            m_healthBar.SetValue(0f);
            m_oxygenBar.SetValue(0f);
            m_radiationBar.SetValue(0f);
        }


    }
}
