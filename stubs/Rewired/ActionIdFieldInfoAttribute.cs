// Stand-in for the Rewired input package's Dev.ActionIdFieldInfo attribute, which marks the
// generated action-id constants with their category and display name.
using System;

namespace Rewired.Dev
{
    [AttributeUsage(AttributeTargets.Field)]
    public class ActionIdFieldInfoAttribute : Attribute
    {
        public string categoryName;
        public string friendlyName;
    }
}
