/*
 * Reversibly scrambles strings with one char key: Encrypt shifts every char up by the key and then
 * Base64-encodes the UTF-8 bytes, and Decrypt undoes both steps in reverse order.
 */
using System;
using System.Text;

namespace Norvitia {
	public class kEncryption {
		public kEncryption () {
		}

		public static string Encrypt(string value, char key) {
			try {
				/* Get char array */
				char[] chars = value.ToCharArray();
				
				for(int i = 0; i < chars.Length; i++) {
					// Char arithmetic wraps modulo 65536 after the cast; with key 3, 'A' (65)
					// becomes 'D' (68).
					chars[i] = (char)(chars[i] + key);
				}
				
				string result = new string(chars);
				
				/* Convert to BASE64 string */
				byte[] encode = Encoding.UTF8.GetBytes(result);
				result = Convert.ToBase64String(encode);
				
				return result;
			} catch(Exception ex) {
				throw ex;	
			}
		}
		
		public static string Decrypt(string value, char key) {
			try {
				/* Get BASE64 decoded array */
				byte[] decoder = Convert.FromBase64String(value);
				string decoded = Encoding.UTF8.GetString(decoder, 0, decoder.Length);
				
				/* Get char array */
				char[] chars = decoded.ToCharArray();
				
				for(int i = 0; i < chars.Length; i++) {
					// Subtracting the same key restores each char, so both calls must use the
					// identical key.
					chars[i] = (char)(chars[i] - key);
				}
				
				/* Build result String */
				return new string(chars);
				
			} catch(Exception ex) {
				throw ex;	
			}
		}
	}
}
