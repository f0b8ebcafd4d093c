using System;
using System.Text;

/// <summary>
/// Add useful functions to string class.
/// </summary>
public static class StringExtensions
{
    /// <summary>
    /// Converts the string to lower case, with the first character in upper case
    /// </summary>
    public static string Capitalize(this string value)
    {
        // Null or empty gives an empty string, never null; "hELLO" becomes "Hello". Casing follows
        // the current culture.
        if (String.IsNullOrEmpty(value))
        {
            return string.Empty;
        }
        return Char.ToUpper(value[0]) + value.Substring(1).ToLower();
    }

    /// <summary>
    /// Clears the value of a StringBuilder (for performance, equivalent to "builder.Text=null" or "new StringBuilder()")
    /// </summary>
    public static void Clear(this StringBuilder value)
    {
        // Setting Capacity to 0 also drops the buffer, so the next append allocates. Where
        // StringBuilder has its own Clear, instance calls bind to that instead.
        value.Length=0;
        value.Capacity=0;
    }
}
