/*
 * Reads per-member attributes from enum values by reflection: the DescriptionAttribute and this
 * file's SizeAttribute and EnglishTranslationAttribute. It also turns enum values into Int32
 * numbers. Each attribute lookup finds the member named by the value's ToString() and reads that
 * member's first attribute of the wanted type.
 */
using System;
using System.Reflection;
using System.ComponentModel;

namespace Zaltevan.Evolution.EvolutionLibrary.ExtensionMethods
{
    public static class EnumExtensionsMethods
    {
        public static string ToDescription(this Enum en)
        {
            // A value that matches no named member, such as (ChannelType)50, has ToString() "50",
            // so GetMember finds nothing and "50" is returned.
            MemberInfo[] memInfo = en.GetType().GetMember(en.ToString());

            if (memInfo != null && memInfo.Length > 0)
            {
                object[] attrs = memInfo[0].GetCustomAttributes(
                    typeof(DescriptionAttribute),
                    false);

                if (attrs != null && attrs.Length > 0)
                    return ((DescriptionAttribute)attrs[0]).Description;
            }
            return en.ToString();
        }
        public static int ValueInt(this Enum en)
        {
            try
            {
                // Convert.ToInt32 throws when the value does not fit Int32, for example a
                // long-based enum holding 2^40, and the catch turns that into 0.
                return Convert.ToInt32(en);
            }
            catch { return 0; }
        }

        public static string ValueString(this Enum en)
        {
            try
            {
                // On the same overflow this returns an empty string, not "0".
                return Convert.ToInt32(en).ToString();
            }
            catch { return ""; }
        }

        public static int Size(this Enum en)
        {
            MemberInfo[] memInfo = en.GetType().GetMember(en.ToString());

            if (memInfo != null && memInfo.Length > 0)
            {
                object[] attrs = memInfo[0].GetCustomAttributes(
                    typeof(SizeAttribute),
                    false);

                if (attrs != null && attrs.Length > 0)
                    return ((SizeAttribute)attrs[0]).Size;
            }
            // Members without a SizeAttribute, and values that match no member, give 0.
            return 0;
        }

        public static string EnglishTranslation(this Enum en)
        {
            MemberInfo[] memInfo = en.GetType().GetMember(en.ToString());

            if (memInfo != null && memInfo.Length > 0)
            {
                object[] attrs = memInfo[0].GetCustomAttributes(
                    typeof(EnglishTranslationAttribute),
                    false);

                if (attrs != null && attrs.Length > 0)
                    return ((EnglishTranslationAttribute)attrs[0]).EnglishTranslation;

            }
            // With no EnglishTranslationAttribute this gives null, not the member name as
            // ToDescription does.
            return null;
        }

    }

    public class SizeAttribute : Attribute
    {
        public Int32 Size { get; private set; }
        public SizeAttribute(Int32 size)
        {
            this.Size = size;
        }
    }

    public class EnglishTranslationAttribute : Attribute
    {
        public string EnglishTranslation { get; private set; }
        public EnglishTranslationAttribute(string s)
        {
            this.EnglishTranslation = s;
        }
    }

}
