/*
 * Holds a configurable password policy, checks passwords against it and generates random passwords
 * meant to satisfy it. validatePassword runs a fixed chain of private checks and returns the first
 * failing check's message, or an empty string when all pass. Each check reads the policy
 * properties and writes its message through an out parameter. generatePassword builds characters
 * from the minimum counts, shuffles them, inserts mid-password characters where a check still
 * fails, pads to the minimum length, and starts over when the result holds a disallowed word or
 * username. confirmPassword and checkForPreviousPassword compare plain text or the Base64 MD5 form
 * from GetHashedString.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using System.Text;
using System.Xml.Serialization;
using Sollavo.Util.BaseTypes;
using System.Security.Cryptography;

namespace Sollavo.Util.Authentication
{
    /// <summary>
    /// Stores the password policy and abides by it 
    /// Source of an error message gets populated in the event of a failure 
    /// </summary>
    public class PasswordPolicy
    {
        // the messages for failures
        private const string MESSAGE_EMPTY_PASSWORD = "Password cannot be blank.";
        private const string MESSAGE_CONFIRM = "New password entries do not match.";
        /// <summary>
        /// Messages with {0} are filled by String.Format with the matching policy value; for
        /// example, MinimumPasswordLength 8 gives "Password must be at least 8 character(s) long."
        /// </summary>
        private const string MESSAGE_LENGTH = "Password must be at least {0} character(s) long.";
        private const string MESSAGE_WHITESPACE = "Password must not contain whitespace.";
        private const string MESSAGE_USERNAME = "Password must not contain your username.";
        private const string MESSAGE_DISALLOWED_WORDS = "Password cannot contain " +
                                                        "\"password\", \"default\", \"admin\" or \"guest\" " +
                                                         "or any variants";
        private const string MESSAGE_MINIMUM_UPPERCASE = "Password must contain at least {0} uppercase character.";
        private const string MESSAGE_MINIMUM_LOWERCASE = "Password must contain at least {0} lowercase character.";
        private const string MESSAGE_MINIMUM_NUMERIC = "Password must contain at least {0} numeric character.";
        private const string MESSAGE_MINIMUM_SPECIAL = "Password must contain at least {0} punctuation character.";
        private const string MESSAGE_UPPERCASE_MIDDLE = "At least one uppercase character must be present in the middle of the password.";
        private const string MESSAGE_LOWERCASE_MIDDLE = "At least one lowercase character must be present in the middle of the password.";
        private const string MESSAGE_NUMERIC_MIDDLE = "At least one numeric character must be present in the middle of the password.";
        private const string MESSAGE_SPECIAL_MIDDLE = "At least one punctuation character must be present in the middle of the password.";
        /// <summary>
        /// {0} receives AllowedSpecialCharacters with each comma turned into a comma and a space,
        /// or an empty string when the property is null.
        /// </summary>
        private const string MESSAGE_ALLOWED_SPECIAL = "Only the following special characters are allowed in the password: {0}";
        private const string MESSAGE_PREVIOUS_PASSWORD = "Password must not be the same as the previous password.";

        /// <summary>
        /// One cryptographic generator per policy instance feeds every getRandomNumber call, so
        /// every generated character draws from it.
        /// </summary>
        private RandomNumberGenerator m_random = RandomNumberGenerator.Create();

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create instances, and this one
        /// provides it.
        /// </summary>
        public PasswordPolicy()
        {
        }


        /// <summary>
        /// When set, checkForPreviousPassword rejects a password that equals the old one as plain
        /// text or in its GetHashedString form.
        /// </summary>
        public bool DisallowPreviousPassword { get; set; }

        /// <summary>
        /// checkForWhitespace looks only for the space character ' ' when this is set.
        /// </summary>
        public bool DisallowWhitespace { get; set; }

        /// <summary>
        /// When set, the password must not contain any of the supplied usernames, matched as
        /// case-insensitive substrings.
        /// </summary>
        public bool DisallowUsername { get; set; }

        /// <summary>
        /// A comma-separated list whose entries are not trimmed; each entry is matched as a
        /// case-insensitive substring.
        /// </summary>
        public String DisallowedWords { get; set; }

        /// <summary>
        /// A comma-separated list of single characters. checkForSpecialCharacters turns each entry
        /// into a char with Convert.ToChar, which throws unless the entry is exactly one character.
        /// getRandomSpecialChar uses only the first character of each entry. When this is null or
        /// empty, validation accepts no punctuation or symbol character.
        /// </summary>
        public String AllowedSpecialCharacters { get; set; }

        /// <summary>
        /// Compared with password.Length. generatePassword reaches this length by prepending
        /// characters.
        /// </summary>
        public int MinimumPasswordLength { get; set; }

        /// <summary>
        /// Each minimum count is a validation threshold. It is also the number of characters of
        /// that kind that generatePassword places before shuffling.
        /// </summary>
        public int MinimumUppercaseCharacters { get; set; }

        public int MinimumLowercaseCharacters { get; set; }

        public int MinimumNumericCharacters { get; set; }

        public int MinimumSpecialCharacters { get; set; }

        /// <summary>
        /// The Enforce…InMiddle flags require at least one character of that kind at an index other
        /// than the first and the last. Each is tested only after the matching minimum count is
        /// met.
        /// </summary>
        public bool EnforceNumericsInMiddle { get; set; }

        public bool EnforceSpecialInMiddle { get; set; }

        public bool EnforceUppercaseInMiddle { get; set; }

        public bool EnforceLowercaseInMiddle { get; set; }
        /// <summary>
        /// XmlSerializer writes this as a DisallowedPatterns element holding DisallowedPattern
        /// items. A null list turns the pattern check off.
        /// </summary>
        [XmlArray("DisallowedPatterns"), XmlArrayItem("DisallowedPattern")]
        public List<DisallowedPattern> DisallowedPatterns { get; set; }

        /// <summary>
        /// Validates a password against the policy
        /// </summary>
        /// <param name="password">The password itself</param>
        /// <param name="confirm">A confirmed entry of the password</param>
        /// <param name="usernames">The usernames to make sure it doesn't contain</param>
        /// <param name="oldPassword"></param>
        /// <returns></returns>
        public String validatePassword(String password, String confirm, StringCollection usernames, String oldPassword)
        {
            // The first failure's message is returned, so a password that breaks several rules
            // reports only the earliest in this order. The empty check runs first because later
            // checks call members on password. The Empty, Whitespace, UserName, PreviousPassword,
            // DisallowedWords and DisallowedPattern checks return true on failure; the rest return
            // true on success, hence the mixed negation. usernames must be non-null when
            // DisallowUsername is set, because checkForUserName enumerates it.
            String error = String.Empty;

            // no empty password
            if (checkForEmpty(password, out error))
                return error;

            // A null confirm never equals password, so it fails here with MESSAGE_CONFIRM.
            if (!checkConfirm(password, confirm, out error))
                return error;

            // pass the minimum length
            if (!checkPasswordLength(password, out error))
                return error;

            // no whitespace
            if (checkForWhitespace(password, out error))
                return error;

            // don't contain your username
            if (checkForUserName(password, usernames, out error))
                return error;

            // don't contain the previous password
            if (checkForPreviousPassword(password, oldPassword, out error))
                return error;

            // don't contain disallowed words
            if (checkForDisallowedWords(password, out error))
                return error;

            // numerics
            if (!checkForNumbers(password, out error))
                return error;

            // lowercase
            if (!checkForLowercase(password, out error))
                return error;

            // uppercase
            if (!checkForUppercase(password, out error))
                return error;

            // allowed special characters only
            if (!checkForSpecialCharacters(password, out error))
                return error;

            // Disallowed regex patterns
            checkForDisallowedPattern(password, out error);

            // Holds the first matching DisallowedPattern's Message, or String.Empty when no
            // pattern matched; callers read the empty string as success.
            return error;
        }


        /// <summary>
        /// Generates a password that abides policy
        /// </summary>
        /// <returns></returns>
        public String generatePassword(string username = null)
        {
            // The method calls itself to build a new password whenever the result contains a
            // disallowed word, or, with DisallowUsername set, the given username. A result it
            // returns has therefore passed both of those checks.
            string password = "";

            // Holds the required characters before shuffling. For example, minimums of 1
            // uppercase, 2 lowercase, 1 numeric and 0 special give four characters.
            List<char> randomList = new List<char>();

            // Counts every character added to randomList, not only special ones. This sets how
            // many picks the shuffle makes.
            int totalSpecialLetterCount = 0;

            // assemble password into list of characters
            // there has to be at least one of each in no particular order

            // uppercase
            for (int upperCaseCounter = 0;
                upperCaseCounter < MinimumUppercaseCharacters;
                upperCaseCounter++)
            {
                randomList.Add(getRandomUppercaseChar());
                totalSpecialLetterCount++;
            }

            // lowercase
            for (int lowerCaseCounter = 0;
                lowerCaseCounter < MinimumLowercaseCharacters;
                lowerCaseCounter++)
            {
                randomList.Add(getRandomLowercaseChar());
                totalSpecialLetterCount++;
            }

            // numeric
            for (int numericCounter = 0;
                numericCounter < MinimumNumericCharacters;
                numericCounter++)
            {
                randomList.Add(getRandomNumericalChar());
                totalSpecialLetterCount++;
            }

            // special
            for (int specialCounter = 0;
                specialCounter < MinimumSpecialCharacters;
                specialCounter++)
            {
                randomList.Add(getRandomSpecialChar());
                totalSpecialLetterCount++;
            }

            // now extract from list at random and aggregate into string
            var stringBuilder = new StringBuilder();
            for (int counter = 0;
                counter < totalSpecialLetterCount;
                counter++)
            {
                // Picks a random remaining index. randomList.Count drops by one each pass and
                // never reaches zero inside the loop, because the loop runs once per added item.
                char c = randomList[getRandomNumber(0, randomList.Count)];
                stringBuilder.Append(c);
                // Remove drops the first element equal to c. Equal characters are interchangeable,
                // so the shuffled string still holds every added character once.
                randomList.Remove(c);
            }

            password = stringBuilder.ToString();

            // do the padding out (then we have a long random string that still follows some rules)
            // this padding only occurs if there are rules to do it for the policy
            string dummy = "";

            // pad out the middle to make sure there is a special number in the middle as well as a number at the front/back
            // make sure the special character is not first or last 
            // do random positioning each iteration
            if (EnforceNumericsInMiddle &&
                checkForNumbers(password, out dummy) == false)
            {
                // The position is drawn from [min(1, length), length), so for a length of 2 or
                // more the new character is neither first nor last. For example, length 5 gives a
                // position from 1 to 4, and inserting at 4 places the character before the final
                // one. For length 0 getRandomNumber(0, 0) returns 0, and for length 1 it returns
                // 1, so the character is appended.
                password = password.Insert(getRandomNumber(Math.Min(1, password.Length), password.Length),
                    new String(getRandomNumericalChar(), 1));
            }

            // uppercase 
            if (EnforceUppercaseInMiddle &&
                checkForUppercase(password, out dummy) == false)
            {
                // Uses the same positioning as the numeric case and runs only when the flag is set
                // and checkForUppercase fails.
                password = password.Insert(getRandomNumber(Math.Min(1, password.Length), password.Length),
                    new String(getRandomUppercaseChar(), 1));
            }

            // lowercase 
            if (EnforceLowercaseInMiddle &&
                checkForLowercase(password, out dummy) == false)
            {
                // Uses the same positioning and runs only when the flag is set and
                // checkForLowercase fails.
                password = password.Insert(getRandomNumber(Math.Min(1, password.Length), password.Length),
                    new String(getRandomLowercaseChar(), 1));
            }

            // special 
            if (EnforceSpecialInMiddle &&
                checkForSpecialCharacters(password, out dummy) == false)
            {
                // Uses the same positioning and runs only when the flag is set and
                // checkForSpecialCharacters fails.
                password = password.Insert(getRandomNumber(Math.Min(1, password.Length), password.Length),
                    new String(getRandomSpecialChar(), 1));
            }

            // now the pad out, just admin dump lots of reasonable content to get passed the minimum size
            // this has nothing to do with the rules
            while (password.Length < MinimumPasswordLength)
            {
                // Drawing from 0 to 2 when AllowedSpecialCharacters is empty keeps case 3 out.
                // Each character is prepended at index 0. This moves the old first character to
                // index 1 and never makes any character last, so the middle placements above still
                // hold.
                switch (getRandomNumber(0,
                    String.IsNullOrEmpty(AllowedSpecialCharacters) ? 3 : 4)) // make sure arbitrary random statement doesn't end up calling the special character if no allowed special characters
                {
                    case 0:
                        password = password.Insert(0,
                            new String(getRandomNumericalChar(), 1));
                        break;
                    case 1:
                        password = password.Insert(0,
                            new String(getRandomUppercaseChar(), 1));
                        break;
                    case 2:
                        password = password.Insert(0,
                            new String(getRandomLowercaseChar(), 1));
                        break;
                    case 3:
                        password = password.Insert(0,
                            new String(getRandomSpecialChar(), 1));
                        break;
                  
                }
            }

            // if it failed disallowed words try completely over
            if (checkForDisallowedWords(password, out dummy))
                password = generatePassword(username);

            // This retry happens only when DisallowUsername is set, because checkForUserName
            // ignores the collection otherwise.
            if (!String.IsNullOrEmpty(username))
            {
                StringCollection sc = new StringCollection();
                sc.Add(username);
                if (checkForUserName(password, sc, out dummy))
                {
                    password = generatePassword(username);
                }
            }

            return password;
        }

        /// <summary>
        /// Returns false whenever password1 is null or empty, whatever password2 holds. Otherwise
        /// it matches when password2 is the GetHashedString form of password1, when password1 is
        /// the hashed form of password2, or when the two are equal as plain text. For example, a
        /// stored hash in password1 and typed text in password2 match through the second test.
        /// </summary>
        public bool confirmPassword(string password1, string password2)
        {
            // Account for hashed passwords

            bool equals = false;

            if (!String.IsNullOrEmpty(password1))
            {


                // See if password1 is a hash of password2
                equals = GetHashedString(password1).Equals(password2);

                if (!equals)
                {
                    // See if the reverse is true
                    equals = password1.Equals(GetHashedString(password2));
                }

                if (!equals)
                {
                    // Check whether passwords are already in exact alignment
                    equals = password1.Equals(password2);
                }
            }

            return equals;
        }


        //  Just to help generate the special random characters

        // returns a random number from minValue up to but not including maxValue
        private int getRandomNumber(int minValue, int maxValue)
        {
            // A reversed range throws. An empty range such as (0, 0) returns minValue and never
            // divides by zero.
            if (maxValue < minValue)
                throw new ArgumentOutOfRangeException("maxValue");

            if (maxValue == minValue)
                return minValue;

            // Four random bytes form a uint that is reduced modulo the range width. For example,
            // range (1, 5) has width 4, and a value of 10 gives 1 + 10 % 4 = 3.
            byte[] bytes = new byte[4];
            m_random.GetBytes(bytes);
            uint value = BitConverter.ToUInt32(bytes, 0);
            return minValue + (int)(value % (uint)(maxValue - minValue));
        }

        private char getRandomUppercaseChar()
        {
            return (char)getRandomNumber(65, 91); // ascii range A-Z
        }

        private char getRandomLowercaseChar()
        {
            // The upper bound is exclusive, so this yields codes 97 to 122, which is 26 values.
            return (char)getRandomNumber(97, 123);
        }

        private char getRandomNumericalChar()
        {
            // The upper bound is exclusive, so this yields codes 48 to 57, which is ten values.
            return (char)getRandomNumber(48, 58);
        }

        private char getRandomSpecialChar()
        {
            // use either any of the symbols, or any of the specified special characters
            string[] allowed = new string[0];
            // With no AllowedSpecialCharacters this fallback '!' is returned.
            char selected = '!';
            if (!String.IsNullOrEmpty(AllowedSpecialCharacters))
            {
                // Empty entries are dropped, and only the first character of the chosen entry is
                // used. For example, "#,&&" yields either '#' or '&'.
                allowed = AllowedSpecialCharacters.Split(new char[] { ',' },
                    StringSplitOptions.RemoveEmptyEntries);

                selected = allowed[getRandomNumber(0, allowed.Length)][0];
            }

            return selected;
        }

        private bool checkForPreviousPassword(string password, string oldPassword, out String errorMessage)
        {
            bool res = false;
            errorMessage = String.Empty;

            string hashedPassword = GetHashedString(password);

            // The old password may be held as plain text or as its GetHashedString form, so both
            // comparisons are made. The check is skipped when oldPassword is empty or
            // DisallowPreviousPassword is off.
            if (!String.IsNullOrEmpty(oldPassword) && DisallowPreviousPassword)
            {
                if ((hashedPassword.Equals(oldPassword, StringComparison.InvariantCulture)) || password.Equals(oldPassword, StringComparison.InvariantCulture) )
                {
                    res = true;
                    errorMessage = MESSAGE_PREVIOUS_PASSWORD;
                }
            }

            return res;
        }

        #region FortifyRemediationChanges
        public static string GetHashedString(string password)
        {

            // Takes the MD5 digest of the UTF-8 bytes and encodes it in Base64. The 16 digest
            // bytes always give a 24-character string ending in "==". Equal inputs give equal
            // strings, which confirmPassword and checkForPreviousPassword rely on.
            var md5 = new MD5CryptoServiceProvider();
            byte[] originalBytes = Encoding.UTF8.GetBytes(password);
            byte[] encodedBytes = md5.ComputeHash(originalBytes);
            return Convert.ToBase64String(encodedBytes);
        }
        #endregion

        private bool checkForDisallowedPattern(string password, out String errorMessage)
        {
            bool res = false;
            errorMessage = String.Empty;

            // Patterns are tried in list order, and the first match sets the message and stops the
            // loop.
            if (DisallowedPatterns == null)
                return res;

            foreach (var expression in DisallowedPatterns)
            {
                // Regex.IsMatch succeeds on a match anywhere in the password unless the expression
                // itself is anchored.
                if (Regex.IsMatch(password, expression.Expression))
                {
                    res = true;
                    errorMessage = expression.Message;
                    break;
                }
            }

            return res;
        }



        private bool checkForEmpty(string password, out String errorMessage)
        {
            bool res = false;
            errorMessage = String.Empty;

            // no empty password
            if (String.IsNullOrEmpty(password))
            {
                res = true;
                errorMessage = MESSAGE_EMPTY_PASSWORD;
            }

            return res;
        }

        private bool checkConfirm(string password, string confirm, out String errorMessage)
        {
            // The comparison uses InvariantCulture. Any difference, including a null confirm,
            // produces MESSAGE_CONFIRM.
            bool res = true;
            errorMessage = String.Empty;

            // both entries must match
            if (!password.Equals(confirm, StringComparison.InvariantCulture))
            {
                res = false;
                errorMessage = MESSAGE_CONFIRM;
            }

            return res;
        }

        private bool checkPasswordLength(string password, out String errorMessage)
        {
            bool res = true;
            errorMessage = String.Empty;

            // minimum length
            if (password.Length < MinimumPasswordLength)
            {
                res = false;
                errorMessage = String.Format(MESSAGE_LENGTH, MinimumPasswordLength);
            }

            return res;
        }

        private bool checkForWhitespace(string password, out String errorMessage)
        {
            bool res = false;
            errorMessage = String.Empty;

            if (DisallowWhitespace)
            {
                // Only the space character is searched for.
                res = password.Contains(" ");
                if (res)
                    errorMessage = MESSAGE_WHITESPACE;
            }

            return res;
        }

        private bool checkForUserName(string password, StringCollection usernames, out String errorMessage)
        {
            bool res = false;
            errorMessage = String.Empty;

            if (DisallowUsername)
            {
                // The first username found anywhere in the password, ignoring case, stops the
                // search. For example, "user7" rejects "XXUSER7!".
                foreach (string username in usernames)
                {
                    res = password.IndexOf(username, StringComparison.InvariantCultureIgnoreCase) != -1;
                    if (res)
                    {
                        errorMessage = MESSAGE_USERNAME;
                        break;
                    }
                }
            }

            return res;
        }

        private bool checkForDisallowedWords(string password, out String errorMessage)
        {
            bool res = false;
            errorMessage = String.Empty;

            if ( !String.IsNullOrEmpty(DisallowedWords))
            {
                // Split does not trim, so "admin, guest" gives the entry " guest" with its leading
                // space.
                string[] disallowedWords = DisallowedWords.Split(',');

                foreach (string word in disallowedWords)
                {
                    res = password.IndexOf(word, StringComparison.InvariantCultureIgnoreCase) != -1;
                    if (res)
                    {
                        errorMessage = String.Format(MESSAGE_DISALLOWED_WORDS,
                            DisallowedWords.Replace(",", ", "));
                        break;
                    }
                }
            }

            return res;
        }

        private bool checkForNumbers(string password, out String errorMessage)
        {
            bool res = false;
            errorMessage = String.Empty;

            int numericCount = 0;
            bool middle = false;

            // count the letters
            for (int index = 0;
                index < password.Length;
                index++)
            {
                // Char.IsNumber accepts any Unicode number, not only ASCII digits. A number at the
                // first or last index counts toward the total but does not satisfy the middle
                // rule. For example, "1abc2" has a count of 2 with middle false, while "a1bc" sets
                // middle.
                if (Char.IsNumber(password[index]))
                {
                    numericCount++;

                    // check middle
                    if (index != 0 &&
                        index != password.Length - 1)
                    {
                        middle = true;
                    }
                }
            }

            // enough?
            if (numericCount >= MinimumNumericCharacters)
            {
                // The middle rule applies only once the minimum is met. Below the minimum, the
                // minimum message is returned and res stays false.
                if (EnforceNumericsInMiddle && middle == false)
                {
                    res = false;
                    errorMessage = MESSAGE_NUMERIC_MIDDLE;
                }
                else
                    res = true;
            }
            else
            {
                errorMessage = String.Format(MESSAGE_MINIMUM_NUMERIC, MinimumNumericCharacters);
            }

            return res;
        }

        private bool checkForLowercase(string password, out String errorMessage)
        {
            bool res = false;
            errorMessage = String.Empty;

            int lowercaseCount = 0;
            bool middle = false;

            // count the letters
            for (int index = 0;
                index < password.Length;
                index++)
            {
                // Counts and applies the middle rule as checkForNumbers does, using Char.IsLower.
                if (Char.IsLower(password[index]))
                {
                    lowercaseCount++;

                    // check middle
                    if (index != 0 &&
                        index != password.Length - 1)
                    {
                        middle = true;
                    }
                }
            }

            // enough?
            if (lowercaseCount >= MinimumLowercaseCharacters)
            {
                if (EnforceLowercaseInMiddle && middle == false)
                {
                    res = false;
                    errorMessage = MESSAGE_LOWERCASE_MIDDLE;
                }
                else
                    res = true;
            }
            else
            {
                errorMessage = String.Format(MESSAGE_MINIMUM_LOWERCASE, MinimumLowercaseCharacters);
            }

            return res;
        }

        private bool checkForUppercase(string password, out String errorMessage)
        {
            bool res = false;
            errorMessage = String.Empty;

            int uppercaseCount = 0;
            bool middle = false;

            // count the letters
            for (int index = 0;
                index < password.Length;
                index++)
            {
                // Counts and applies the middle rule as checkForNumbers does, using Char.IsUpper.
                if (Char.IsUpper(password[index]))
                {
                    uppercaseCount++;

                    // check middle
                    if (index != 0 &&
                        index != password.Length - 1)
                    {
                        middle = true;
                    }
                }
            }

            // enough?
            if (uppercaseCount >= MinimumUppercaseCharacters)
            {
                if (EnforceUppercaseInMiddle && middle == false)
                {
                    res = false;
                    errorMessage = MESSAGE_UPPERCASE_MIDDLE;
                }
                else
                    res = true;
            }
            else
            {
                errorMessage = String.Format(MESSAGE_MINIMUM_UPPERCASE, MinimumUppercaseCharacters);
            }

            return res;
        }

        private bool checkForSpecialCharacters(string password, out String errorMessage)
        {
            bool res = false;
            errorMessage = String.Empty;

            string[] allowedStringChars = new string[0];
            if (!String.IsNullOrEmpty(AllowedSpecialCharacters))
            {
                // This Split keeps empty entries, and Convert.ToChar below throws on any entry
                // that is not exactly one character.
                allowedStringChars = AllowedSpecialCharacters.Split(',');
            }

            int specialCount = 0;
            bool middle = false;

            // count the special characters
            for (int index = 0;
                index < password.Length;
                index++)
            {
                char c = password[index];
                // Only punctuation and symbol characters are examined; letters, digits and
                // whitespace are skipped. The first one missing from the allowed list ends the
                // check before any count or middle test. For example, with "!,#" allowed, "a$b!"
                // fails on '$'.
                if (Char.IsPunctuation(c) || Char.IsSymbol(c))
                {
                    bool allowed = false;

                    // check whether this one is allowed
                    foreach (string ca in allowedStringChars)
                    {
                        char special = Convert.ToChar(ca);

                        if (c.Equals(special))
                            allowed = true;
                    }

                    // is it allowed?
                    if (allowed)
                    {
                        specialCount++;

                        // check middle
                        if (index != 0 &&
                            index != password.Length - 1)
                        {
                            middle = true;
                        }
                    }
                    else
                    {
                        // if it's not allowed reject immediately
                        errorMessage = String.Format(MESSAGE_ALLOWED_SPECIAL,
                            (AllowedSpecialCharacters ?? String.Empty).Replace(",", ", "));
                        return false;
                    }
                }
            }

            // enough?
            if (specialCount >= MinimumSpecialCharacters)
            {
                // With MinimumSpecialCharacters at 0 and no middle rule, a password with no
                // special characters passes.
                if (EnforceSpecialInMiddle && middle == false)
                {
                    res = false;
                    errorMessage = MESSAGE_SPECIAL_MIDDLE;
                }
                else
                    res = true;
            }
            else
            {
                errorMessage = String.Format(MESSAGE_MINIMUM_SPECIAL, MinimumSpecialCharacters);
            }

            return res;
        }
    }
}
