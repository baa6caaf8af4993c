// Stand-in for the Unity engine's UnityEngine.Assertions.Assert: a failed check logs an error, as Unity does
// by default, and does not throw.
namespace UnityEngine.Assertions
{
    /// <summary>
    /// Each check sends one message, its reason first and the caller's text after, to
    /// Debug.LogError. Every call here runs, while Unity marks these methods Conditional on
    /// UNITY_ASSERTIONS and strips them where that symbol is undefined.
    /// </summary>
    public static class Assert
    {
        private static void Fail(string message)
        {
            Debug.LogError("Assertion failed. " + message);
        }

        public static void IsTrue(bool condition) { IsTrue(condition, null); }

        public static void IsTrue(bool condition, string message)
        {
            if (!condition) Fail("Value was False. " + message);
        }

        public static void IsFalse(bool condition) { IsFalse(condition, null); }

        public static void IsFalse(bool condition, string message)
        {
            if (condition) Fail("Value was True. " + message);
        }

        public static void IsNull(object value) { IsNull(value, null); }

        public static void IsNull(object value, string message)
        {
            Object o = value as Object;
            bool isNull = o is null ? value == null : o == null;
            if (!isNull) Fail("Value was not Null. " + message);
        }

        public static void IsNotNull(object value) { IsNotNull(value, null); }

        public static void IsNotNull(object value, string message)
        {
            Object o = value as Object;
            bool isNull = o is null ? value == null : o == null;
            if (isNull) Fail("Value was Null. " + message);
        }

        public static void AreEqual<T>(T expected, T actual) { AreEqual(expected, actual, null); }

        public static void AreEqual<T>(T expected, T actual, string message)
        {
            if (!Equals(expected, actual)) Fail("Values are not equal. Expected: " + expected + " Actual: " + actual + ". " + message);
        }
    }
}
