/*
 * Formats long values as text, plainly or with spaces between groups of three digits.
 */
using UnityEngine;

namespace SolleLor
{
    class Numbers
    {
        public static string ConvertSummToPostfix(long value)
    	{			
            return value.ToString();		
    	}

        /// <summary>
        /// Walks right to left and inserts a space before every third digit, e.g. 1234567 gives "1
        /// 234 567"; the minus check makes -123456 give "-123 456".
        /// </summary>
        public static string SplitNumberBy3Digits(long value)
    	{
    		string str = value.ToString();
    		int count = 0;
    		for (int i = str.Length-1; i >-1; --i) {
    			count++;
    			if (count == 3 && i > 0 && str[i - 1] != '-') {
    				count = 0;
    				str = str.Insert (i, " ");
    			}
    		}
    		return str;
    	}
    }
}
