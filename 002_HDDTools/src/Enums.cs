/*
 * Maps enum members to display text through their DescriptionAttribute, using each description as
 * a key into the Resource string table for Resource.Culture and falling back to the description
 * itself when no resource string exists. Two lookups go from value to text, for one value or for
 * all described members. The third goes from text back to an int value. Each catches every
 * exception and returns a fallback: the member name, an empty map, or 0.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using HDD_Tools.Resources;

namespace HDD_Tools
{
    public class Enums
    {
        /// <summary>
        /// 获取指定枚举值的描述
        /// </summary>
        /// <param name="type">枚举类型</param>
        /// <param name="value">枚举类的成员</param>
        /// <returns>描述</returns>
        public static string GetEnumDescription(Type type, object value)
        {
            // A missing type or value returns the fixed placeholder string and never reaches
            // reflection.
            if (value == null || type == null)
            {
                return "未知";
            }

            // The member name is the fallback for every later exit, including the catch.
            string desc = value.ToString();
            try
            {
                // Enum.GetName returns null for a value with no named member, and GetMember then
                // throws, so such values fall through to the catch and come back as their ToString
                // text.
                MemberInfo[] infos = type.GetMember(Enum.GetName(type, value));
                if (infos == null || infos.Length == 0)
                {
                    return desc;
                }

                object[] attrs = infos[0].GetCustomAttributes(typeof(DescriptionAttribute), false);
                if (attrs == null || attrs.Length == 0)
                {
                    return desc;
                }

                var descriptionAttribute = attrs[0] as DescriptionAttribute;
                var str = Resource.ResourceManager.GetString(descriptionAttribute.Description, Resource.Culture) ??
                           descriptionAttribute.Description;
                // An empty translation also falls back to the member name.
                return string.IsNullOrEmpty(str) ? desc : str;
            }
            catch
            {
                return desc;
            }
        }

        /// <summary>
        /// 获取枚举类指定枚举值的描述列表
        /// </summary>
        /// <param name="type">枚举类型</param>
        /// <returns>指定枚举值的描述列表</returns>
        public static IDictionary<int, string> GetAllDescriptions(Type type)
        {
            var item = new Dictionary<int, string>();
            try
            {
                foreach (var value in Enum.GetValues(type))
                {
                    // Members are matched by name, so members that share a value both resolve to
                    // the one name GetName picks.
                    var memberInfo = type.GetMembers().FirstOrDefault(c => c.Name == Enum.GetName(type, value));
                    if (memberInfo == null)
                    {
                        continue;
                    }

                    var attrs = memberInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);
                    if (attrs == null || attrs.Length == 0)
                    {
                        continue;
                    }

                    var descriptionAttribute = attrs[0] as DescriptionAttribute;
                    // Add throws on a repeated key, for example two members with the same value,
                    // and the (int) unboxing throws for enums whose underlying type is not int.
                    // Either case lands in the catch.
                    item.Add((int)value, Resource.ResourceManager.GetString(descriptionAttribute.Description,
                                              Resource.Culture) ??
                                          descriptionAttribute.Description);
                }
            }
            catch
            {
                // Partial results are discarded, so callers get either every described member or
                // an empty map.
                item.Clear();
            }

            return item;
        }

        /// <summary>
        /// 获取指定枚举类指定枚举值的值
        /// </summary>
        /// <param name="type">枚举类型</param>
        /// <param name="description">枚举类的成员描述</param>
        /// <returns>枚举类指定枚举值的值</returns>
        public static int GetEnumValue(Type type, string description)
        {
            // Zero doubles as the not-found and error result, so it cannot be told apart from a
            // real member valued 0.
            int value = 0;
            if (string.IsNullOrEmpty(description) || type == null)
            {
                return value;
            }

            try
            {
                var members = type.GetEnumNames();
                foreach (var member in members)
                {
                    var infos = type.GetMember(member);
                    if (infos == null || infos.Length == 0)
                    {
                        continue;
                    }

                    var attrs = infos[0].GetCustomAttributes(typeof(DescriptionAttribute), false);
                    if (attrs == null || attrs.Length == 0)
                    {
                        continue;
                    }

                    var descriptionAttribute = attrs[0] as DescriptionAttribute;
                    var str = Resource.ResourceManager.GetString(descriptionAttribute.Description, Resource.Culture) ??
                              descriptionAttribute.Description;

                    // Matching is exact against the translated text for the current culture. For
                    // example, a member Disk = 1 whose description key resolves to the text "Disk"
                    // returns 1 only for "Disk". The first matching member wins.
                    if (str != description)
                    {
                        continue;
                    }

                    value = (int)Enum.Parse(type, member);
                    break;
                }
            }
            catch
            {
                // A non-enum type, or a non-int underlying type at the cast, ends here.
                value = 0;
            }

            return value;
        }
    }
}
