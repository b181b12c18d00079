/*
 * Turns spaces into underscores, then strips every character that is not an ASCII letter, digit or
 * underscore, so "Big Hat!" becomes "Big_Hat".
 */
using System.Text.RegularExpressions;

namespace Assets.Scripts.GenCode {

public class CodeTransform {
			public string Trans(string s) 
		{
					s = s.Replace(' ', '_');
					string pattern = @"[^0-9a-zA-Z_]+";  
					return Regex.Replace(s, pattern, "");  
		}

}
}
