/*
 * Each message starts with '#DX: ' and ends with '#'. Because these are const, their values are
 * copied into calling assemblies at compile time, so changing one means rebuilding those callers.
 */
using System;

namespace Sollavo.TalvelixApiCommon
{
    /// <summary>
    /// Standard messages shared between API and RTD.
    /// </summary>
    public class RtdMessages
    {
        public const String MESSAGE_PENDING = "#DX: PENDING#";
        public const String TOO_FEW_PARAMETERS = "#DX: INSUFFICIENT PARAMETERS SPECIFIED#";
        public const String INVALID_METHOD = "#DX: INVALID FUNCTION SPECIFIED#";
        public const String NO_FIELD_NAME = "#DX: NO FIELD NAME SPECIFIED#";
        public const String NO_ID = "#DX: NO IDENTIFIER SPECIFIED#";
        public const String INVALID_NAMESPACE = "#DX: INVALID NAMESPACE SPECIFIED#";
        public const String NO_ID_TYPE = "#DX: NO IDENTIFIER TYPE SPECIFIED#";
        public const String INVALID_DATE_FORMAT = "#DX: INVALID DATE SPECIFIED#";
        public const String OFFLINE_MODE = "#DX: OFFLINE MODE#";
        public const String NON_DATA_METHOD = "#DX: NON-DATA METHOD#";
        public const String INVALID_SYSINFO_FIELD = "#DX: INVALID SYSTEM INFO FIELD#";
        public const String SYSTEM_INFO_UNAVAILABLE = "#DX: SYSTEM INFO UNAVAILABLE#";
        public const String DATA_REFRESH = "#DX: DATA REFRESH#";
    }
}
