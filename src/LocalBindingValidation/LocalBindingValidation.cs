/*
 * WPF binding validation rules for the add-on form: a name, a path, an exact version, a version
 * with wildcards, and file names of add-ins, scripts and toolbars. Each Validate runs its checks
 * in a fixed order and returns the first failure. The error text is looked up by key in the
 * application resources, so the current language dictionary decides the message and must define
 * every key used. A value that is not a string is treated like null and fails as empty, except in
 * PathValidationRule while it is inactive.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace LocalBindingValidation
{
    // https://learn.microsoft.com/en-us/dotnet/desktop/wpf/app-development/sample-apps?view=netframeworkdesktop-4.8
    // "WPF Samples"
    // http://go.microsoft.com/fwlink/p/?LinkID=520113

    public class NameValidationRule : ValidationRule
    {
        /// <summary>
        /// Rejects empty or whitespace-only text, leading or trailing whitespace, any dot, and any
        /// of &lt; &gt; &amp; | \ / : ? * ". For example, My Addon passes, while " My Addon" and
        /// My.Addon fail.
        /// </summary>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string stringValue = value as string;
            if (string.IsNullOrWhiteSpace(stringValue))
            {
                return new ValidationResult(false, Application.Current.Resources["ToolTip_Name_NonEmpty"]);
            }
            // Indexing is safe here because the check above guarantees at least one non-whitespace
            // character.
            if (char.IsWhiteSpace(stringValue[0]) || char.IsWhiteSpace(stringValue[stringValue.Length - 1]))
            {
                return new ValidationResult(false, (string)Application.Current.Resources["ToolTip_Name_WithoutLeadingOrTrailingWhitespace"]);
            }
            if (stringValue.IndexOf(".") > -1)
            {
                return new ValidationResult(false, (string)Application.Current.Resources["ToolTip_Name_WithoutDots"]);
            }
            bool isSpecialChar(char character)
            {
                string forbidden = "<>&|\\/:?*\"";
                return forbidden.IndexOf(character) > -1;
            }
            for (int i = 0; i < stringValue.Length; i++)
            {
                if (isSpecialChar(stringValue[i]))
                {
                    return new ValidationResult(false, (string)Application.Current.Resources["ToolTip_Name_WithoutSpecialChars"]);
                }
            }
            return ValidationResult.ValidResult;
        }
    }

    public class PathValidationRule : ValidationRule
    {
        public PathValidationRule()
        {
            IsActive = true;
        }

        public bool IsActive { get; set; }

        /// <summary>
        /// When IsActive is false, every value passes, including an empty one. Backslash and colon
        /// are allowed here, unlike in names, so a drive path such as C:\Addons passes, but a
        /// forward slash does not.
        /// </summary>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (IsActive)
            {
                string stringValue = value as string;
                if (string.IsNullOrEmpty(stringValue))
                {
                    return new ValidationResult(false, (string)Application.Current.Resources["ToolTip_Path_NonEmpty"]);
                }
                bool isSpecialChar(char character)
                {
                    string forbidden = "<>&|/?*\"";
                    return forbidden.IndexOf(character) > -1;
                }
                for (int i = 0; i < stringValue.Length; i++)
                {
                    if (isSpecialChar(stringValue[i]))
                    {
                        return new ValidationResult(false, (string)Application.Current.Resources["ToolTip_Path_WithoutSpecialChars"]);
                    }
                }
            }
            return ValidationResult.ValidResult;
        }
    }

    public class VersionValidationRule : ValidationRule
    {
        /// <summary>
        /// Accepts exactly three dot-separated integers from 0 to 999, such as 2.10.999. The value
        /// 1.2 fails on the part count, 1..2 fails on its empty middle part, and 1.2.1000 fails on
        /// the range.
        /// </summary>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string stringValue = value as string;
            if (string.IsNullOrEmpty(stringValue))
            {
                return new ValidationResult(false, (string)Application.Current.Resources["ToolTip_Version_NonEmpty"]);
            }
            string[] parts = stringValue.Split(new char[] { '.' });
            if (parts.Length != 3)
            {
                return new ValidationResult(false, (string)Application.Current.Resources["ToolTip_Version_ThreeNumbers"]);
            }
            foreach (var part in parts)
            {
                int number;
                // NumberStyles.Integer allows surrounding whitespace and a leading sign. So " 1"
                // parses, and -1 reaches the negative-number check instead of failing as
                // non-digits. The sign symbols come from the binding's culture.
                if (!int.TryParse(part, NumberStyles.Integer, cultureInfo.NumberFormat, out number))
                {
                    return new ValidationResult(false, (string)Application.Current.Resources["ToolTip_Version_ValidDigits"]);
                }
                if (number < 0)
                {
                    return new ValidationResult(false, (string)Application.Current.Resources["ToolTip_Version_Positive"]);
                }
                if (number > 999)
                {
                    return new ValidationResult(false, (string)Application.Current.Resources["ToolTip_Version_MaxThreeDigits"]);
                }
            }
            return ValidationResult.ValidResult;
        }
    }

    public class VersionWildcardValidationRule : ValidationRule
    {
        /// <summary>
        /// Runs the same checks as VersionValidationRule, except that * may replace the last part
        /// or the last two parts.
        /// </summary>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string stringValue = value as string;
            if (string.IsNullOrEmpty(stringValue))
            {
                return new ValidationResult(false, (string)Application.Current.Resources["ToolTip_Version_NonEmpty"]);
            }
            string[] parts = stringValue.Split(new char[] { '.' });
            if (parts.Length != 3)
            {
                return new ValidationResult(false, (string)Application.Current.Resources["ToolTip_Version_ThreeNumbers"]);
            }
            for (int i = 0; i < parts.Length; ++i)
            {
                var part = parts[i];
                int number;
                if (!int.TryParse(part, NumberStyles.Integer, cultureInfo.NumberFormat, out number))
                {
                    // "*" is accepted only in the last two parts, and in the middle one only
                    // before another "*": "1.*.*" and "1.2.*" pass, "*.1.2" and "1.*.2" fail.
                    if ((part.Equals("*")) && ((i == parts.Length - 1) || ((i == parts.Length - 2) && parts[i + 1].Equals("*"))))
                    {
                        // Zero lets the wildcard pass the range checks below.
                        number = 0;
                    }
                    else
                    {
                        return new ValidationResult(false, (string)Application.Current.Resources["ToolTip_Version_ValidDigits"]);
                    }
                }
                if (number < 0)
                {
                    return new ValidationResult(false, (string)Application.Current.Resources["ToolTip_Version_Positive"]);
                }
                if (number > 999)
                {
                    return new ValidationResult(false, (string)Application.Current.Resources["ToolTip_Version_MaxThreeDigits"]);
                }
            }
            return ValidationResult.ValidResult;
        }
    }

    public class AddinValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string stringValue = value as string;
            if (string.IsNullOrEmpty(stringValue))
            {
                return new ValidationResult(false, (string)Application.Current.Resources["ToolTip_Filename_NonEmpty"]);
            }
            // ToUpper makes the check case-insensitive, so Tool.dll passes. Only the ending is
            // checked, so .dll on its own passes too.
            if (!stringValue.ToUpper().EndsWith(".DLL"))
            {
                return new ValidationResult(false, (string)Application.Current.Resources["ToolTip_Filename_DLL"]);
            }
            return ValidationResult.ValidResult;
        }
    }

    public class ScriptValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string stringValue = value as string;
            if (string.IsNullOrEmpty(stringValue))
            {
                return new ValidationResult(false, (string)Application.Current.Resources["ToolTip_Filename_NonEmpty"]);
            }
            // Accepts a .cs or .vb ending in any case.
            if (!(stringValue.ToUpper().EndsWith(".CS") || stringValue.ToUpper().EndsWith(".VB")))
            {
                return new ValidationResult(false, (string)Application.Current.Resources["ToolTip_Filename_CSVB"]);
            }
            return ValidationResult.ValidResult;
        }
    }

    public class ToolbarValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string stringValue = value as string;
            if (string.IsNullOrEmpty(stringValue))
            {
                return new ValidationResult(false, (string)Application.Current.Resources["ToolTip_Filename_NonEmpty"]);
            }
            // Accepts a .xml ending in any case.
            if (!stringValue.ToUpper().EndsWith(".XML"))
            {
                return new ValidationResult(false, (string)Application.Current.Resources["ToolTip_Filename_XML"]);
            }
            return ValidationResult.ValidResult;
        }
    }

}
