/*
 * ApiErrorList keeps integer error codes without duplicates and converts them to and from one
 * string with a ';' after each code. For example, the list [3, 12] becomes "3;12;", and FromString
 * turns that string back into [3, 12].
 */
using System;
using System.Collections.Generic;

namespace Sollavo.TalvelixApiCommon
{
    public class ApiErrorList : List<int>
    {
        public override string ToString()
        {
            String lReturn = "";
            foreach (int iErrorCode in this)
            {
                lReturn += iErrorCode;
                lReturn += ";";
            }
            return lReturn;
        }

        /// <summary>
        /// Adding a code that is already present does nothing, so the first occurrence keeps its
        /// position.
        /// </summary>
        public void Add(int errorCode)
        {
            if (!Contains(errorCode))
            {
                base.Add(errorCode);
            }
        }
        
        public static ApiErrorList FromString(String val)
        {
            ApiErrorList lApiErrorList = new ApiErrorList();
            // Splitting "3;12;" gives "3", "12" and a trailing empty piece, which the length check
            // below skips. Any other piece that is not an integer makes int.Parse throw.
            String[] lErrorCodes = val.Split(new Char[]{';'});
            foreach (String strError in lErrorCodes)
            {
                if (strError.Length > 0)
                {
                    int iErrorCode = int.Parse(strError);
                    lApiErrorList.Add(iErrorCode);
                    
                }

            }
            return lApiErrorList;
        }
    }

}
