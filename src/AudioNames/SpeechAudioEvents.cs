/*
 * Holds the string names of speech and jabber audio events as compile-time constants grouped in a
 * nested Events class, so callers can reference a name instead of typing the literal.
 */
namespace AudioNames
{
    /// <summary>
    /// Static, so it serves only as a container and cannot be instantiated.
    /// </summary>
    public static class SpeechAudioEvents
    {
        /// <summary>
        /// Each member is a const, so its value is copied into calling code at compile time; after
        /// changing a string, every assembly that uses it must be rebuilt to see the new value.
        /// </summary>
        public static class Events
        {
            /// <summary>
            /// Every value spells its constant's name in upper snake case, with numbered suffixes
            /// kept as written, so JabberChampion01 maps to JABBER_CHAMPION_01.
            /// </summary>
            public const string JabberMale1 = "JABBER_MALE_1";

            public const string CommandJabber = "COMMAND_JABBER";

            public const string ShipcomputerJabber = "SHIPCOMPUTER_JABBER";

            public const string Radiostatic = "RADIOSTATIC";

            public const string JabberMale2 = "JABBER_MALE_2";

            public const string JabberMale3 = "JABBER_MALE_3";

            public const string JabberMale4 = "JABBER_MALE_4";

            public const string JabberMale5 = "JABBER_MALE_5";

            public const string JabberMale6 = "JABBER_MALE_6";

            public const string JabberMale7 = "JABBER_MALE_7";

            public const string JabberMale8 = "JABBER_MALE_8";

            public const string JabberFemale1 = "JABBER_FEMALE_1";

            /// <summary>
            /// These are independent constants, not enum members with ordinal values, so the
            /// non-numeric declaration order here carries no meaning.
            /// </summary>
            public const string JabberFemale4 = "JABBER_FEMALE_4";

            public const string JabberFemale3 = "JABBER_FEMALE_3";

            public const string JabberFemale2 = "JABBER_FEMALE_2";

            /// <summary>
            /// Paired with SpeechShipInternalEnd below; the two are separate strings, so each must
            /// be referenced by its own constant.
            /// </summary>
            public const string SpeechShipInternalStart = "SPEECH_SHIP_INTERNAL_START";

            public const string SpeechShipInternalEnd = "SPEECH_SHIP_INTERNAL_END";

            public const string JabberFemale5 = "JABBER_FEMALE_5";

            public const string JabberFemale6 = "JABBER_FEMALE_6";

            public const string JabberFemale7 = "JABBER_FEMALE_7";

            public const string JabberFemale8 = "JABBER_FEMALE_8";

            public const string JabberChampion01 = "JABBER_CHAMPION_01";

            public const string JabberChampion02 = "JABBER_CHAMPION_02";

            public const string JabberChampion03 = "JABBER_CHAMPION_03";

            public const string JabberChampion04 = "JABBER_CHAMPION_04";

            public const string JabberChampion08 = "JABBER_CHAMPION_08";

            public const string JabberChampion07 = "JABBER_CHAMPION_07";

            public const string JabberChampion06 = "JABBER_CHAMPION_06";

            public const string JabberChampion05 = "JABBER_CHAMPION_05";

            /// <summary>
            /// The external pair closes with SpeechShipExternalStop, while the internal pair closes
            /// with End, so the closing names are not interchangeable.
            /// </summary>
            public const string SpeechShipExternalStart = "SPEECH_SHIP_EXTERNAL_START";

            public const string SpeechShipExternalStop = "SPEECH_SHIP_EXTERNAL_STOP";

            public const string JabberYelpM01 = "JABBER_YELP_M01";

            public const string JabberYelpM02 = "JABBER_YELP_M02";

            public const string JabberYelpM03 = "JABBER_YELP_M03";

            public const string JabberYelpM04 = "JABBER_YELP_M04";

            public const string JabberYelpM05 = "JABBER_YELP_M05";

            public const string JabberYelpM06 = "JABBER_YELP_M06";

            public const string JabberYelpM08 = "JABBER_YELP_M08";

            public const string JabberYelpF01 = "JABBER_YELP_F01";

            public const string JabberYelpF02 = "JABBER_YELP_F02";

            public const string JabberYelpF03 = "JABBER_YELP_F03";

            public const string JabberYelpF04 = "JABBER_YELP_F04";

            public const string JabberYelpF05 = "JABBER_YELP_F05";

            public const string JabberYelpF06 = "JABBER_YELP_F06";

            public const string JabberYelpF07 = "JABBER_YELP_F07";

            public const string JabberYelpF08 = "JABBER_YELP_F08";

            public const string JabberFighterpilot = "JABBER_FIGHTERPILOT";

            public const string JabberFighterpilotA = "JABBER_FIGHTERPILOT_A";

            public const string JabberFighterpilotB = "JABBER_FIGHTERPILOT_B";

            /// <summary>
            /// Completes the M01 to M08 yelp series; declaring it after the fighter pilot entries
            /// changes nothing about its value.
            /// </summary>
            public const string JabberYelpM07 = "JABBER_YELP_M07";

            public const string ShipcomputerJabberBriefingroom = "SHIPCOMPUTER_JABBER_BRIEFINGROOM";
        }
    }
}
