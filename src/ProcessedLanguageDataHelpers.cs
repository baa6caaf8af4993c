/*
 * Holds display strings for changing times and numbers, rebuilding text only when the new value
 * differs from the last one seen. Each nested helper owns a ProcessedLanguageData.ProcessedString.
 * Callers construct a helper, push values through SetValue or SetTimeValues as often as they like,
 * and read the result through GetProcessed. The plain helpers keep passing new text to one
 * ProcessedString. The two Formatted helpers first format into an internal string, then take their
 * result from a PreProcessedString.
 */
using UnityEngine;


public class ProcessedLanguageDataHelpers : MonoBehaviour
{
    public class ProcessedLanguageTime
    {
        public ProcessedLanguageTime(bool singleDigit)
        {
            m_singleDigit = singleDigit;
            // The starting text matches the zero defaults of m_minPrev and m_secPrev, so a first
            // SetTimeValues(0, 0) changes nothing.
            m_finalString = singleDigit ? new ProcessedLanguageData.ProcessedString("0:00", 0) : new ProcessedLanguageData.ProcessedString("00:00", 0);
        }

        public void SetTimeValues(int min, int sec)
        {
            // m_isUnknown forces a rewrite after SetUnknownTime even when minutes and seconds
            // equal the last values, so the dashes get replaced.
            if(m_minPrev != min || m_secPrev != sec || m_isUnknown)
            {
                if(m_singleDigit)
                {
                    // Minutes are never truncated, so 100 minutes and 5 seconds gives 100:05;
                    // seconds are padded to at least two digits.
                    m_finalString.ReplaceTextSimpleOnly(string.Format("{0:0}:{1:00}", min, sec));
                }
                else
                {
                    m_finalString.ReplaceTextSimpleOnly(string.Format("{0:00}:{1:00}", min, sec));
                }

                m_isUnknown = false;

                m_minPrev = min;
                m_secPrev = sec;
            }
        }

        public void SetUnknownTime()
        {
            // Skips the rewrite when the placeholder is already showing; the dash layout follows
            // the same single- or double-digit minute choice.
            if(!m_isUnknown)
            {
                if(m_singleDigit)
                {
                    m_finalString.ReplaceTextSimpleOnly("-:--");
                }
                else
                {
                    m_finalString.ReplaceTextSimpleOnly("--:--");
                }

                m_isUnknown = true;
            }
        }

        public void SetTimeValues(int secondsTotal)
        {
            // Zero and negative totals both show 0:00, or 00:00.
            if(secondsTotal > 0)
            {
                // Example: 125 seconds gives sec 5 and min (125 - 5) / 60 = 2, shown as 2:05 or
                // 02:05.
                int sec = secondsTotal % 60;
                int min = ((secondsTotal - sec) / 60);
                SetTimeValues(min, sec);
            }
            else
            {
                SetTimeValues(0,0);
            }
        }

        public ProcessedLanguageData.ProcessedString GetProcessed()
        {
            return m_finalString;
        }

        private ProcessedLanguageData.ProcessedString m_finalString;
        private bool m_singleDigit;
        private int m_minPrev;
        private int m_secPrev;
        private bool m_isUnknown;
    }

    public class ProcessedLanguageInt
    {
        /// <summary>
        /// m_prevVal starts at 0 to match the "0" text, so SetValue(0) right after construction
        /// does nothing.
        /// </summary>
        public ProcessedLanguageInt()
        {
            m_finalString = new ProcessedLanguageData.ProcessedString("0", 0);
        }

        public ProcessedLanguageInt(string format, bool useCulture)
        {
            m_format = format;
            m_useCulture = useCulture;

            // The culture comes from LanguageCatalogue at format time; without it, string.Format
            // uses the current thread culture.
            if(useCulture)
            {
                m_finalString = new ProcessedLanguageData.ProcessedString(string.Format(LanguageCatalogue.GetCurrentCultureInfo(), format, 0), 0);
            }
            else
            {
                m_finalString = new ProcessedLanguageData.ProcessedString(string.Format(format, 0), 0);
            }
        }

        public ProcessedLanguageInt(int val)
        {
            m_prevVal = val;
            m_finalString = new ProcessedLanguageData.ProcessedString(string.Format("{0}", val), 0);
        }

        public ProcessedLanguageInt(int val, string format, bool useCulture)
        {
            m_prevVal = val;
            m_format = format;
            m_useCulture = useCulture;
            if(useCulture)
            {
                m_finalString = new ProcessedLanguageData.ProcessedString(string.Format(LanguageCatalogue.GetCurrentCultureInfo(), format, val), 0);
            }
            else
            {
                m_finalString = new ProcessedLanguageData.ProcessedString(string.Format(format, val), 0);
            }
        }

        public void SetValue(int val)
        {
            // Only a change of value reformats, so a culture switch in LanguageCatalogue shows up
            // only at the next differing value.
            if(val != m_prevVal)
            {
                if(m_useCulture)
                {
                    m_finalString.ReplaceTextSimpleOnly(string.Format(LanguageCatalogue.GetCurrentCultureInfo(), m_format, val));
                }
                else
                {
                    m_finalString.ReplaceTextSimpleOnly(string.Format(m_format, val));
                }
                
                m_prevVal = val;
            }
        }

        public ProcessedLanguageData.ProcessedString GetProcessed()
        {
            return m_finalString;
        }

        private ProcessedLanguageData.ProcessedString m_finalString;
        private int m_prevVal;
        private string m_format = "{0}";
        private bool m_useCulture;
    }

    /// <summary>
    /// Formats a float to fixed decimals: 2 builds the format {0:F2}, so 3.14159 shows as 3.14.
    /// </summary>
    public class ProcessedLanguageFloat
    {
        public ProcessedLanguageFloat(int decimalPlaces)
        {
            m_format = "{0:F"+decimalPlaces+"}";
            // The start text is "0", not the F-formatted zero; since m_prevVal also starts at 0,
            // SetValue(0) leaves "0" in place.
            m_finalString = new ProcessedLanguageData.ProcessedString("0", 0);
        }

        public void SetValue(float val)
        {
            // Exact float comparison: any tiny change reformats, and NaN never equals itself, so
            // it reformats on every call.
            if(val != m_prevVal)
            {
                m_finalString.ReplaceTextSimpleOnly(string.Format(m_format, val));

                m_prevVal = val;
            }
        }

        public ProcessedLanguageData.ProcessedString GetProcessed()
        {
            return m_finalString;
        }

        private ProcessedLanguageData.ProcessedString m_finalString;
        private float m_prevVal;
        private string m_format;
    }

    public class ProcessedLanguageFormattedFloat
    {
        public ProcessedLanguageFormattedFloat(int decimalPlaces, ProcessedLanguageData.PreProcessedString otherFormat)
        {
            m_format = "{0:F"+decimalPlaces+"}";

            m_otherFormat = otherFormat;

            m_internalString = new ProcessedLanguageData.ProcessedString("0", 0);

            // m_prevVal starts at float.MaxValue, so 0 counts as a change and this call fills
            // m_finalString before GetProcessed is used.
            SetValue(0);
        }

        public void SetValue(float val)
        {
            if(val != m_prevVal)
            {
                m_internalString.ReplaceTextSimpleOnly(string.Format(m_format, val));

                // m_finalString is reassigned to whatever GetProcessed returns, so a reference
                // taken earlier may not reflect later values.
                m_finalString = m_otherFormat.GetProcessed(m_internalString);

                m_prevVal = val;
            }   
        }

        public ProcessedLanguageData.ProcessedString GetProcessed()
        {
            return m_finalString;
        }

        private ProcessedLanguageData.ProcessedString m_internalString;
        private ProcessedLanguageData.ProcessedString m_finalString;
        private string m_format;
        private ProcessedLanguageData.PreProcessedString m_otherFormat;
        private float m_prevVal = float.MaxValue; //set to large value so we will update first time
    }

    public class ProcessedLanguageFormattedInt
    {
        /// <summary>
        /// internalFormat goes to string.Format with no explicit culture, so {0} turns 7 into "7"
        /// before otherFormat is applied.
        /// </summary>
        public ProcessedLanguageFormattedInt(string internalFormat, ProcessedLanguageData.PreProcessedString otherFormat)
        {
            m_otherFormat = otherFormat;

            m_internalFormat = internalFormat;
            m_internalString = new ProcessedLanguageData.ProcessedString("0", 0);

            // m_prevVal starts at int.MaxValue, so this SetValue(0) counts as a change and sets
            // m_finalString.
            SetValue(0);
        }

        public void SetValue(int val)
        {
            if(val != m_prevVal)
            {
                m_internalString.ReplaceTextSimpleOnly(string.Format(m_internalFormat, val));

                m_finalString = m_otherFormat.GetProcessed(m_internalString);

                m_prevVal = val;
            }   
        }

        public ProcessedLanguageData.ProcessedString GetProcessed()
        {
            return m_finalString;
        }

        private ProcessedLanguageData.ProcessedString m_internalString;
        private ProcessedLanguageData.ProcessedString m_finalString;
        private string m_internalFormat;
        private ProcessedLanguageData.PreProcessedString m_otherFormat;
        private int m_prevVal = int.MaxValue; //set to large value so we will update first time
    }
}
