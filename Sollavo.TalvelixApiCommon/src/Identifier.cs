/*
 * Checks and normalizes security identifiers of several formats, and guesses a format for an
 * untyped string. IsValid upper-cases and trims the input, then switches on the type name. ISIN,
 * CUSIP, SEDOL and BBGID get a length and character check followed by a check-digit computation,
 * and the other handled types get a format check only. mapChar supplies the numbers the checksums
 * use, and InferType tries the formats one by one through IsValid.
 */
using System;
using System.Text.RegularExpressions;

namespace Sollavo.TalvelixApiCommon
{


public static class Identifier
{

    static string m_isinValidationPattern = @"^[A-Za-z0-9]*$";
    static string m_cusipValidationPattern = @"^[A-Za-z0-9]*$";
    static string m_sedolValidationPattern = @"^[A-Za-z0-9]*$";
    static string m_tickerValidationPattern = @"^[A-Za-z0-9\.\-\&\* ]*$";
    static string m_dxlidValidationPattern = @"^DX[0-9]*$";
    static string m_bbgidValidationPattern = @"^BBG[A-Z0-9]*$";

    public const string ANY = "ANY";
    public const string ISIN = "ISIN";
    public const string CUSIP = "CUSIP";
    public const string QUICK = "QUICK";
    public const string SEDOL = "SEDOL";
    public const string TICKER = "TICKER";
    public const string DXLID = "DXLID";
    public const string INSTRUMENTID = "INSTRUMENTID";
    public const string INSTRUMENTTYPE = "INSTRUMENTTYPE";
    public const string RANK = "RANK";
    public const string RANKTYPE = "RANKTYPE";
    public const string GROUPBY = "GROUPBY";
    public const string MARKETLEVEL = "MARKETLEVEL";
    public const string MARKET = "MARKET";
    public const string AUTH = "AUTH";
    public const string ENTITY = "ENTITY";
    public const string ACCOUNT = "ACCOUNT";
    public const string COUNTERPART = "COUNTERPART";
    public const string SOURCE = "SOURCE";
    public const string FILTER = "FILTER";
    public const string BBGID = "BBGID";
    public const string DE_INHOUSE = "DE_INHOUSE";
    public const string INTERNAL_ID = "INTERNAL_ID";


    public const string TYPE_ANY = "Any";
    public const string TYPE_EQUITY = "Equity";
    public const string TYPE_US_EQUITY = "UsEquity";
    public const string TYPE_EURO_EQUITY = "EuroEquity";
    public const string TYPE_BOND = "Bond";


    public static bool IsValid(string identifier, string type)
    {
        string tmp = null;
        return IsValid(identifier, type, out tmp);
    }

    /// <summary>
    /// Used as 10 in three roles: the required DXLID length, the modulus in each check-digit
    /// computation and the offset mapChar adds to letters.
    /// </summary>
    private const int DXLID_LENGTH = 10;

    public static bool IsValid(string identifier, string type, out string suggestedValue)
    {
        // suggestedValue stays null on null, empty or badly formatted input and for unhandled type
        // names; otherwise it holds the normalized identifier.
        suggestedValue = null;
        if (String.IsNullOrEmpty(identifier))
        {
            return false;
        }
        // Upper-casing before the pattern checks means lowercase input is accepted; trimming
        // happens after the null-or-empty test, so an all-space string becomes empty and fails
        // every length check below.
        identifier = identifier.ToUpper();
        identifier = identifier.Trim();

        int actualValue = 0;


        int sum = 0;
        switch (type)
        {
            case ISIN:
                string isin = "";
                if (identifier.Length == 12 && Regex.IsMatch(identifier, m_isinValidationPattern)
                    && !identifier.StartsWith("BBG", StringComparison.InvariantCultureIgnoreCase))
                {
                    suggestedValue = identifier;
                    char last = identifier[identifier.Length - 1];
                    // A non-digit last character returns false with suggestedValue still holding
                    // the identifier, since there is no check digit to compare.
                    if (Int32.TryParse(last.ToString(), out actualValue))
                    {
                        // Each of the first 11 characters is written out as its mapChar number, so
                        // a digit adds one digit and a letter adds two; for example 'A' becomes
                        // "10" and 'Z' becomes "35".
                        for (int i = 0; i < identifier.Length - 1; i++)
                        {
                            char c = identifier[i];
                            isin += mapChar(c);
                        }
                        int product = 0;
                        for (int i = 0; i < isin.Length; i++)
                        {
                            // Doubling alternates from the right: the last digit is doubled
                            // because i + length is odd there. With 13 digits, for instance,
                            // positions 0, 2, ..., 12 are doubled.
                            if ((i + isin.Length) % 2 == 0)
                            {
                                product = mapChar(isin[i]);
                            }
                            else
                            {
                                product = mapChar(isin[i]) * 2;
                            }
                            if (product > 9)
                            {
                                string str = product.ToString();
                                product = mapChar(str[0]) + mapChar(str[1]);
                            }
                            sum += product;
                        }
                        // The check digit brings the sum up to a multiple of ten: a sum of 45
                        // gives 10 - 5 = 5, and a sum of 40 gives 10, which the second modulo
                        // turns into 0.
                        int checkInt = DXLID_LENGTH - (sum % DXLID_LENGTH);
                        checkInt = checkInt % DXLID_LENGTH;
                        if (actualValue != checkInt)
                        {
                            suggestedValue = identifier.Substring(0, 11);
                            suggestedValue = suggestedValue + checkInt.ToString();
                            return false;
                        }
                        return true;
                    }
                    return false;
                }
                return false;

            // CUSIP: 9 letters or digits, with the first 8 weighted 1, 2, 1, 2, ... by position
            // and any weighted value above 9 reduced to its digit sum; 'C' at index 1 gives 12 * 2
            // = 24, then 4 + 2 = 6.
            case CUSIP:
                if (identifier.Length == 9 && Regex.IsMatch(identifier, m_cusipValidationPattern))
                {
                    suggestedValue = identifier;
                    for (int i = 0; i < identifier.Length - 1; i++)
                    {
                        int product = mapChar(identifier[i]);
                        if ((i % 2) != 0)
                        {
                            product = product * 2;
                        }
                        if (product > 9)
                        {
                            product = product % DXLID_LENGTH + product / DXLID_LENGTH;
                        }
                        sum += product;
                    }
                    // The last character is also read through mapChar, so a letter there yields 10
                    // or more, never equals the computed digit, and leads to a suggestion.
                    actualValue = mapChar(identifier[identifier.Length - 1]);
                    int checkInt = (DXLID_LENGTH - (sum % DXLID_LENGTH)) % DXLID_LENGTH;
                    if (checkInt != actualValue)
                    {
                        suggestedValue = identifier.Substring(0, 8);
                        suggestedValue = suggestedValue + checkInt.ToString();
                        return false;
                    }
                    return true;
                }
                return false;

            case SEDOL:
                // SEDOL: 7 letters or digits; the first 6 are multiplied by the weights below with
                // no digit summing, and the seventh must bring that sum up to a multiple of ten.
                if (identifier.Length == 7 && Regex.IsMatch(identifier, m_sedolValidationPattern))
                {
                    suggestedValue = identifier;
                    for (int i = 0;i < identifier.Length;i++)
                    {
                        char c = identifier[i];
                        if (!((c >= 'A' && c <= 'Z')
                            || (c >= '0' && c <= '9')))
                        {
                            return false;
                        }
                    }
                    int[] weights = new int[] { 1, 3, 1, 7, 3, 9 };
                    for (int i = 0; i < identifier.Length - 1; i++)
                    {
                        int value = mapChar(identifier[i]);
                        sum += (value * weights[i]);
                    }
                    actualValue = mapChar(identifier[identifier.Length - 1]);

                    int checkInt = (DXLID_LENGTH - (sum % DXLID_LENGTH)) % DXLID_LENGTH;

                    if (checkInt != actualValue)
                    {
                        suggestedValue = identifier.Substring(0, 6);
                        suggestedValue = suggestedValue + checkInt.ToString();
                        return false;
                    }
                    return true;
                }
                return false;

            case QUICK:
                int outValue;
                if (identifier.Length == 4 && Int32.TryParse(identifier, out outValue))
                {
                    suggestedValue = identifier;
                    return true;
                }
                return false;

            case TICKER:
                if (identifier.Length > 0 && Regex.IsMatch(identifier, m_tickerValidationPattern))
                {
                    suggestedValue = identifier;
                    return true;
                }
                return false;

            case DXLID:
                // DXLID: DX followed by exactly eight digits, because the pattern allows only
                // digits after DX and the total length must be 10, e.g. DX12345678.
                if (identifier.Length == DXLID_LENGTH && Regex.IsMatch(identifier, m_dxlidValidationPattern))
                {
                    suggestedValue = identifier;
                    return true;
                }
                return false;

            case BBGID:
                // BBGID: 12 characters starting with BBG, checked over the first 11 like CUSIP;
                // 'B' at index 0 maps to 11, which reduces to 1 + 1 = 2.
                if (identifier.Length == 12 && Regex.IsMatch(identifier, m_bbgidValidationPattern))
                {
                    suggestedValue = identifier;
                    for (int i = 0; i < identifier.Length - 1; i++)
                    {
                        int product = mapChar(identifier[i]);
                        if ((i % 2) != 0)
                        {
                            product = product * 2;
                        }
                        if (product > 9)
                        {
                            product = product % DXLID_LENGTH + product / DXLID_LENGTH;
                        }
                        sum += product;
                    }
                    actualValue = mapChar(identifier[identifier.Length - 1]);
                    int checkInt = (DXLID_LENGTH - (sum % DXLID_LENGTH)) % DXLID_LENGTH;
                    if (checkInt != actualValue)
                    {
                        suggestedValue = identifier.Substring(0, 11);
                        suggestedValue = suggestedValue + checkInt.ToString();
                        return false;
                    }
                    return true;
                }
                return false;
            case DE_INHOUSE:
                if (identifier.Length > 0)
                {
                    suggestedValue = identifier;
                    return true;
                }
                return false;

            // Unknown type names, including null, return true without inspecting the identifier.
            default:
                return true;
        }
    }

    /// <summary>
    /// Tries to infer the identifier type.
    /// This may fail, so in that case it will just return TICKER.
    /// This should normally only happen if the identifier has a 
    /// bad check digit.
    /// </summary>
    /// <param name="identifier"></param>
    /// <returns></returns>
    public static string InferType(string identifier)
    {
        // Returns the first format that validates. A four-digit QUICK code returns ANY rather than
        // QUICK, and input failing all checks, including null or empty strings, falls back to
        // TICKER.
        if (IsValid(identifier, ISIN))
        {
            return ISIN;
        }
        else if (IsValid(identifier, CUSIP))
        {
            return CUSIP;
        }
        else if (IsValid(identifier, SEDOL))
        {
            return SEDOL;
        }
        else if (IsValid(identifier, QUICK))
        {
            return ANY;
        }
        else if (IsValid(identifier, DXLID))
        {
            return DXLID;
        }
        else if (IsValid(identifier, BBGID))
        {
            return BBGID;
        }
        return TICKER;
    }

    /// <summary>
    /// Digits map to 0-9 and every other character to its distance from 'A' plus 10, so 'A' is 10
    /// and 'Z' is 35; callers here pass only upper-case letters and digits.
    /// </summary>
    private static int mapChar(char c)
    {
        if (c >= '0' && c <= '9')
        {
            return c - '0';
        }
        else
        {
            return c - 'A' + DXLID_LENGTH;
        }
    }

    /// <summary>
    /// Replaces every '=' with %EQ%, and decode reverses it; a literal %EQ% already in the text
    /// also becomes '=' on decode. A null argument throws NullReferenceException.
    /// </summary>
    public static string encode(string original)
    {
        return original.Replace("=", "%EQ%");
    }

    public static string decode(string original)
    {
        return original.Replace("%EQ%", "=");
    }
}
}
