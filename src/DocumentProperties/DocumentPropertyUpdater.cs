/*
 * Writes a configured author property into a SolidWorks document's custom properties, and offers a
 * helper that compares two file names. ApplyAuthorProperty reads the value from ConfigStore
 * settings and passes it through WriteProperty to WriteDocumentProperty. That method picks the
 * active configuration's property manager and calls StoreProperty, which is SaveProperty.
 * SaveProperty writes with Set, reads the value back through TryGetProperty, and deletes and
 * re-adds the property when the read-back differs. The small wrappers cast their object arguments
 * to string or IModelDoc2, so callers must pass those types.
 */
using System;
using System.Text;
using SolidWorksTools;
using SolidWorksTools.File;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;

namespace DocumentProperties
{
    /// <summary>
    /// PPT的属性操作
    /// </summary>
    internal class DocumentPropertyUpdater
    {
        /// <summary>
        /// These fields are static, so all callers share them; the static constructor starts them
        /// as empty strings, false and -1.
        /// </summary>
        internal static string OldFileName;
        internal static string OldFilePath;
        internal static string NewFileName;
        internal static bool CarryDrawing;
        internal static int SaveAsAnswer;

        /// <summary>
        /// 自动填写创建者属性
        /// </summary>
        /// <param name="model">零件的Model</param>
        internal static void ApplyAuthorProperty(object model)   //自动填写创建者
        {
            // Only the value comes from here; WriteDocumentProperty reads the property name
            // separately from the same settings.
            WriteProperty(model, GetAuthorValue());
        }

        /// <summary>
        /// 自动填写属性
        /// </summary>
        /// <param name="model">文档</param>
        /// <param name="value">属性值</param>
        internal static void WriteDocumentProperty(object model, object value)   //修改共有属性
        {
            // A null model returns quietly instead of failing in the IModelDoc2 cast below.
            if (model == null)
            {
                return;
            }

            int docType = GetDocumentType(model);
            // Only documents whose type code is 1 or 2 get the property; any other type returns
            // with nothing written.
            if (docType != 1 && docType != 2)
            {
                return;
            }

            // Stays empty when there is no active configuration, and that empty name is then
            // passed to get_CustomPropertyManager.
            string configName = "";
            Configuration config = ((IModelDoc2)model).ConfigurationManager.ActiveConfiguration;
            if (config != null)
            {
                configName = config.Name;
            }

            CustomPropertyManager manager = ((IModelDoc2)model).Extension.get_CustomPropertyManager(configName);
            // The boolean result is discarded, so a failed write is not reported to the caller.
            StoreProperty(manager, GetAuthorName(), value);

            if (IsDebugEnabled())
            {
                // The message is the document path, a newline, resource string 1016 and the value;
                // ConcatFour casts each part to string, so value must be a string or null here.
                ShowMessage(ConcatFour(((IModelDoc2)model).GetPathName(), GetNewLine(), GetResourceString(1016), value));
            }
        }

        /// <summary>
        /// 获取属性
        /// </summary>
        /// <param name="name">属性名称</param>
        /// <param name="manager">属性管理器</param>
        /// <param name="value">属性值</param>
        /// <param name="resolvedValue">解析后的属性值</param>
        /// <returns></returns>
        internal static bool TryGetProperty(object name, object manager, ref string value, ref string resolvedValue)
        {
            // Tries Get2, then Get3, then Get4, moving on only when a call throws. Get2 returns
            // nothing, so getting past it without an exception counts as found. Get3's result is
            // returned as is, even when false, so Get4 runs only if Get3 throws.
            bool found = false;
            try
            {
                ((ICustomPropertyManager)manager).Get2((string)name, out value, out resolvedValue);
                return true;
            }
            catch
            {
                found = false;
            }

            try
            {
                found = ((ICustomPropertyManager)manager).Get3((string)name, false, out value, out resolvedValue);
                return found;
            }
            catch
            {
                found = false;
            }

            try
            {
                found = ((ICustomPropertyManager)manager).Get4((string)name, false, out value, out resolvedValue);
            }
            catch
            {
                found = false;
            }
            // False when Get4 threw or reported the property as not found.
            return found;
        }

        /// <summary>
        /// 写属性
        /// </summary>
        /// <param name="manager">属性管理器</param>
        /// <param name="name">属性ID</param>
        /// <param name="value">属性值</param>
        /// <returns></returns>
        internal static bool SaveProperty(object manager, object name, object value)
        {
            // This return code is used only when the read-back already matches; there 0 means
            // success, while Add2 below counts 1 as success.
            int result = ((ICustomPropertyManager)manager).Set((string)name, (string)value);
            string current = "";
            string resolved = "";
            // The found flag is ignored; the decisions below use only the text read back into
            // current.
            TryGetProperty(name, manager, ref current, ref resolved);

            // Example: value "abc" but Set did not take, so current reads ""; the strings differ,
            // so the property is deleted and re-added as text, and success means Add2 returned 1.
            if (IsDifferent(current, value))
            {
                ((ICustomPropertyManager)manager).Delete((string)name);
                result = ((ICustomPropertyManager)manager).Add2((string)name, (int)swCustomInfoType_e.swCustomInfoText, (string)value);
                return result == 1;
            }

            // The read-back equals value and is non-empty, so Set took effect; value "abc" read
            // back as "abc" returns true when Set returned 0.
            if (GetLength(current) != 0)
            {
                return result == 0;
            }

            // Reached only when value and read-back are both empty, so the property is added again
            // with empty text.
            result = ((ICustomPropertyManager)manager).Add2((string)name, (int)swCustomInfoType_e.swCustomInfoText, (string)value);
            return result == 1;
        }

        /// <summary>
        /// 判断两个文件名是否相同（忽略大小写、扩展名和目录）
        /// </summary>
        /// <param name="first">第一个路径</param>
        /// <param name="second">第二个路径</param>
        /// <returns>文件名相同返回true</returns>
        internal static bool IsSameFileName(object first, object second)
        {
            // Lowercasing first makes the string removals and the final comparison
            // case-insensitive.
            first = ToLowerCase(first);
            second = ToLowerCase(second);
            // Removes every occurrence of resource strings 1030, 1048 and 1066 anywhere in the
            // path, not only at its end.
            first = ReplaceText(ReplaceText(ReplaceText(first, GetResourceString(1030), ""), GetResourceString(1048), ""), GetResourceString(1066), "");
            second = ReplaceText(ReplaceText(ReplaceText(second, GetResourceString(1030), ""), GetResourceString(1048), ""), GetResourceString(1066), "");
            // Keeps only the text after the last backslash; forward slashes are not treated as
            // separators. Example: "C:\Work\Part1" becomes "c:\work\part1", its last backslash is
            // at index 7, leaving "part1", provided none of the three strings occurs in it.
            if (FindCharIndex(first, '\\') != -1)
            {
                first = SubstringFrom(first, FindLastCharIndex(first, '\\') + 1);
            }
            if (FindCharIndex(second, '\\') != -1)
            {
                second = SubstringFrom(second, FindLastCharIndex(second, '\\') + 1);
            }
            return AreEqual(first, second);
        }

        public DocumentPropertyUpdater()
        {
            InvokeStartupHook();
        }

        /// <summary>
        /// InvokeStartupHook runs once for the type here, before the fields are set, and again for
        /// every instance that is created.
        /// </summary>
        static DocumentPropertyUpdater()
        {
            InvokeStartupHook();
            OldFileName = "";
            OldFilePath = "";
            NewFileName = "";
            CarryDrawing = false;
            SaveAsAnswer = -1;
        }
        internal static object GetAuthorValue() //获取"自动添加属性作者"属性值
        {
            return ConfigStore.AppSettings.bAutoAddAuthorPPTValue;
        }
        internal static void WriteProperty(object model, object value)    //改变PPT属性
        {
            WriteDocumentProperty(model, value);
        }
        internal static int GetDocumentType(object model)    //获取文件类型
        {
            // Returns the type code that WriteDocumentProperty compares with 1 and 2; any object
            // that is not an IModelDoc2 makes the cast throw.
            return ((IModelDoc2)model).GetType();
        }
        internal static object GetAuthorName() //获取“自动添加属性作者”属性名称
        {
            return ConfigStore.AppSettings.bAutoAddAuthorPPTName;
        }
        internal static bool StoreProperty(object manager, object name, object value)   //添加或修改属性
        {
            return SaveProperty(manager, name, value);
        }
        internal static bool IsDebugEnabled() //获取是否弹出调试信息
        {
            return ConfigStore.AppSettings.GetDebugEnabled();
        }
        internal static object GetNewLine()
        {   //获取回车
            return System.Environment.NewLine;
        }
        internal static object GetResourceString(int id)  //取字符串
        {
            return ResourceLookup.StringResources.GetString(id);
        }
        internal static object ConcatFour(object first, object second, object third, object fourth)
        { //连接字符串
            // string.Concat treats null parts as empty, but any part that is not a string fails
            // the cast.
            return string.Concat((string)first, (string)second, (string)third, (string)fourth);
        }
        internal static System.Windows.Forms.DialogResult ShowMessage(object text)  //弹出一个文本框
        {
            return System.Windows.Forms.MessageBox.Show((string)text);
        }
        internal static bool IsDifferent(object first, object second)  //判断字符串不同
        {
            return (string)first != (string)second;
        }
        internal static int GetLength(object text) //获取字符串长度
        {
            // Throws on null, since Length is read directly.
            return ((string)text).Length;
        }
        internal static object ToLowerCase(object text)    //字符串转小写
        {
            return ((string)text).ToLower();
        }
        internal static object ReplaceText(object text, object oldValue, object newValue)   //将字符串text中的 oldValue 替换为 newValue
        {
            return ((string)text).Replace((string)oldValue, (string)newValue);
        }
        internal static int FindCharIndex(object text, char value)    //字符在字符串中第一次出现的位置
        {
            return ((string)text).IndexOf(value);
        }
        internal static int FindLastCharIndex(object text, char value) //字符在字符串中最后一次出现的位置
        {
            return ((string)text).LastIndexOf(value);
        }
        internal static object SubstringFrom(object text, int start)  //字符串中切除前面部分
        {
            return ((string)text).Substring(start);
        }
        internal static bool AreEqual(object first, object second) //判断字符串相同
        {
            // Ordinal, case-sensitive comparison, so IsSameFileName lowercases both sides first.
            return (string)first == (string)second;
        }
        internal static void InvokeStartupHook()
        {
            Startup.StartupInitializer.Initialize();
        }
    }
}
