/*
 * Keeps a fixed list of C# keywords that is built and sorted once when the class is first used,
 * and answers whether a string is one of them by binary search over that list.
 */
using System;
using System.Collections.Generic;

namespace Cybelio.CIMTool.CodeGenerator
{
    /// <summary>
    /// Provides information about C# keywords.
    /// </summary>
    public class CSharpKeyWords
    {
        private static List<string> keywordList = MakeKeywordList();

        private static List<string> MakeKeywordList()
        {
            List<string> list = new List<string>(new string[]{
            "abstract", "event", "new", "struct", "as", "explicit", "null", "switch",   
            "base", "extern", "object", "this", "bool", "false", "operator", "throw", "break",   
            "finally", "out", "true", "byte", "fixed", "override", "try", "case",   
            "float", "params", "typeof", "catch", "for", "private", "uint", "char",   
            "foreach", "protected", "ulong", "checked", "goto", "public", "unchecked",   
            "class", "if", "readonly", "unsafe", "const", "implicit", "ref",   
            "ushort", "continue", "in", "return", "using", "decimal", "int",   
            "sbyte", "virtual", "default", "interface", "sealed", "volatile",   
            "delegate", "internal", "short", "void", "do", "is", "sizeof",   
            "while", "double", "lock", "stackalloc", "else", "long", "static",   
            "enum", "namespace", "string"});

            // The sort must use the same default string comparer that BinarySearch uses in
            // IsKeyWord; without it the search would give wrong answers.
            list.Sort();
            return list;
        }


        /// <summary>
        /// Determines whether the provided string is a C# key word.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static bool IsKeyWord(string s)
        {
            // A match gives a non-negative index, and a miss gives a negative value. The
            // comparison is case-sensitive, so "int" matches but "Int" does not.
            return keywordList.BinarySearch(s) >= 0;
        }

    }
}
