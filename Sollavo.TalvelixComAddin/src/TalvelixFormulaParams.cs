namespace Sollavo.TalvelixComAddin
{
  using System;
  using System.Collections.Generic;
  using System.Text;
  using System.Text.RegularExpressions;
  using Sollavo.TalvelixClientCommon.DataModel;
  using Sollavo.Util.BaseTypes;

  /// <summary>
  /// Common base class for ParamList objects which are used in TalvelixFormulaParams
  /// </summary>
  public class TalvelixFormulaParams
  {
    #region private fields
    /// <summary>
    /// Each optional argument carries its leading comma, and a literal is quoted. Monthly becomes
    /// ,"Monthly" and reference B2 becomes ,B2.
    /// </summary>
    private const string LITERAL_FIELD_CONJUNCTION = ",\"{0}\"";
    private const string REFERENCE_FIELD_CONJUNCTION = ",{0}";
    /// <summary>
    /// Needs a leading = and a name starting Dx in any case, followed only by letters. The greedy
    /// params group runs to the last closing parenthesis, so nested calls stay inside.
    /// =DxBulk(A1,"PX") gives function DxBulk and params A1,"PX". Leading or trailing spaces
    /// prevent a match.
    /// </summary>
    private static string m_regExp = @"^=(?<function>[Dd][Xx][A-Za-z]*)\((?<params>.+)\)$";

    private string m_wrapperName;             // the name of the formula (i.e. DxBulk etc)
    private string m_sourceName;              // i.e. "Infront"
    private bool m_multiField;
    private bool m_showFieldNames;
    private TalvelixFormulaParam m_identifier;     // could contain one or multiple identifiers
    private TalvelixFormulaParam m_instrumentId;
    private TalvelixFormulaParam m_instrumentIdType;
    private TalvelixFormulaParam m_field;
    private TalvelixFormulaParam m_startDate;     // for DxBulk  any & DxTs, otherwise null
    private TalvelixFormulaParam m_filter;        // for Bulk function
    private TalvelixFormulaParam m_modifier;      // for any bulk function and for TimeSeries functions
    private bool m_absoluteDates;
    private DateRangePeriod m_dateRange;        // for DxTs function
    private string m_fieldDisplayName;
    private TalvelixFormulaParam m_instrumentType;
    private TalvelixFormulaParam m_rank;
    private TalvelixFormulaParam m_rankType;
    private bool m_hasRankedRange;
    private TalvelixFormulaParam m_rankRangeSize;
    private TalvelixFormulaParam m_market;
    private TalvelixFormulaParam m_authority;
    private TalvelixFormulaParam m_entity;
    private TalvelixFormulaParam m_account;
    private TalvelixFormulaParam m_counterpart;
    private TalvelixFormulaParam m_source;
    #endregion

    #region public properties
    /// <summary>
    /// Gets or sets a <see cref="TalvelixFormulaParam"/> instance containing a value and a literal/reference flag for the Modifier part of the formula.
    /// </summary>
    public TalvelixFormulaParam Modifier { get { return m_modifier; } set { m_modifier = value; } }

    /// <summary>
    /// Gets or sets a <see cref="TalvelixFormulaParam"/> instance containing a value and a literal/reference flag for the Filter part of the formula.
    /// </summary>
    public TalvelixFormulaParam Filter { get { return m_filter; } set { m_filter = value; } }

    /// <summary>
    /// Gets or sets a value indicating whether to show the field names
    /// </summary>
    /// <value><c>true</c> if the field names are to be displayed; otherwise, <c>false</c>.</value>
    public bool ShowFieldNames { get { return m_showFieldNames; } set { m_showFieldNames = value; } }

    /// <summary>
    /// Gets or sets a value indicating whether to the formula contains multiple fields
    /// </summary>
    /// <value><c>true</c> if the formula contains multiple fields; otherwise, <c>false</c>.</value>
    public bool MultiField { get { return m_multiField; } set { m_multiField = value; } }

    /// <summary>
    /// Gets or sets the wrapper method name.
    /// </summary>
    public string WrapperName { get { return m_wrapperName; } set { m_wrapperName = value; } }

    /// <summary>
    /// Gets or sets the source name.
    /// </summary>
    public string SourceName { get { return m_sourceName; } set { m_sourceName = value; } }

    /// <summary>
    /// Gets or sets a <see cref="TalvelixFormulaParam"/> instance containing a value and a literal/reference flag for the InstrumentId part of the formula.
    /// </summary>
    public TalvelixFormulaParam InstrumentId { get { return m_instrumentId; } set { m_instrumentId = value; } }

    /// <summary>
    /// Gets or sets a <see cref="TalvelixFormulaParam"/> instance containing a value and a literal/reference flag for the InstrumentIdType part of the formula.
    /// </summary>
    public TalvelixFormulaParam InstrumentIdType { get { return m_instrumentIdType; } set { m_instrumentIdType = value; } }

    /// <summary>
    /// Gets or sets a <see cref="TalvelixFormulaParam"/> instance containing a value and a literal/reference flag for the Identifier(s) part of the formula.
    /// </summary>
    public TalvelixFormulaParam Identifier { get { return m_identifier; } set { m_identifier = value; } }

    /// <summary>
    /// Gets or sets a <see cref="TalvelixFormulaParam"/> instance containing a value and a literal/reference flag for the Field part of the formula.
    /// </summary>
    public TalvelixFormulaParam Field { get { return m_field; } set { m_field = value; } }

    /// <summary>
    /// Gets or sets a <see cref="TalvelixFormulaParam"/> instance containing a value and a literal/reference flag for the StartDate part of the formula.
    /// </summary>
    public TalvelixFormulaParam StartDate { get { return m_startDate; } set { m_startDate = value; } }

    /// <summary>
    /// Gets or sets a <see cref="Sollavo.Util.BaseTypes.DateRangePeriod"/> instance containing the date range of the formula.
    /// </summary>
    public DateRangePeriod DateRange { get { return m_dateRange; } set { m_dateRange = value; } }

    /// <summary>
    /// Gets or sets a value indicating whether the dates are absolute or not.
    /// </summary>
    /// <value><c>true</c> if the dates are absolute; otherwise, <c>false</c>.</value>
    public bool AbsoluteDates { get { return m_absoluteDates; } set { m_absoluteDates = value; } }

    /// <summary>
    /// Gets or sets a <see cref="TalvelixFormulaParam"/> instance containing a value and a literal/reference flag for the InstrumentType (UsEquity, EuroEquity, Equity, Bond)  part of the formula.
    /// </summary>
    public TalvelixFormulaParam InstrumentType
    {
      get
      {
        return m_instrumentType;
      }
      set
      {
        // The given instance is stored and its Value is rewritten in place, so the caller's object
        // changes too.
        m_instrumentType = value;
        if (m_instrumentType != null && !string.IsNullOrEmpty(m_instrumentType.Value))
        {
          // Order matters. The US and Euro prefixes are tested before the Equ substring, so
          // usequity becomes UsEquity rather than Equity. Text containing both Equ and Bon becomes
          // Equity.
          if (m_instrumentType.Value.StartsWith("US", StringComparison.InvariantCultureIgnoreCase))
          {
            m_instrumentType.Value = "UsEquity";
            return;
          }
          if (m_instrumentType.Value.StartsWith("Euro", StringComparison.InvariantCultureIgnoreCase))
          {
            m_instrumentType.Value = "EuroEquity";
            return;
          }
          // These match anywhere in the text, so equities becomes Equity and bonds becomes Bond.
          if (m_instrumentType.Value.IndexOf("Equ", StringComparison.InvariantCultureIgnoreCase) > -1)
          {
            m_instrumentType.Value = "Equity";
            return;
          }
          if (m_instrumentType.Value.IndexOf("Bon", StringComparison.InvariantCultureIgnoreCase) > -1)
          {
            m_instrumentType.Value = "Bond";
            return;
          }
          // Unrecognised text keeps the parameter object but sets its Value to null.
          m_instrumentType.Value = null;
        }
      }
    }

    /// <summary>
    /// Gets or sets a <see cref="TalvelixFormulaParam"/> instance containing a value and a literal/reference flag for the Rank (Best Broker, Best Analyst etc) part of the formula.
    /// </summary>
    public TalvelixFormulaParam Rank { get { return m_rank; } set { m_rank = value; } }

    /// <summary>
    /// Gets or sets a <see cref="TalvelixFormulaParam"/> instance containing a value and a literal/reference flag for the RankType (i.e. Absolute) part of the formula.
    /// </summary>
    public TalvelixFormulaParam RankType { get { return m_rankType; } set { m_rankType = value; } }

    /// <summary>
    /// Gets or sets a value indicating whether the modifier contains a range.
    /// </summary>
    /// <value><c>true</c> if the modifier has a range; otherwise, <c>false</c>.</value>
    public bool HasModifierRange { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether it has a ranked range.
    /// </summary>
    /// <value><c>true</c> if it has a ranked range; otherwise, <c>false</c>.</value>
    public bool HasRankedRange { get { return m_hasRankedRange; } set { m_hasRankedRange = value; } }

    /// <summary>
    /// Gets or sets a <see cref="TalvelixFormulaParam"/> instance containing a value and a literal/reference flag for the RankRangeSize part of the formula.
    /// </summary>
    public TalvelixFormulaParam RankRangeSize { get { return m_rankRangeSize; } set { m_rankRangeSize = value; } }

    /// <summary>
    /// Gets or sets a <see cref="TalvelixFormulaParam"/> instance containing a value and a literal/reference flag for the Market part of the formula.
    /// </summary>
    public TalvelixFormulaParam Market { get { return m_market; } set { m_market = value; } }

    /// <summary>
    /// Gets or sets a <see cref="TalvelixFormulaParam"/> instance containing a value and a literal/reference flag for the Entity part of the formula.
    /// </summary>
    public TalvelixFormulaParam Entity { get { return m_entity; } set { m_entity = value; } }

    /// <summary>
    /// Gets or sets a <see cref="TalvelixFormulaParam"/> instance containing a value and a literal/reference flag for the Authority part of the formula.
    /// </summary>
    public TalvelixFormulaParam Authority { get { return m_authority; } set { m_authority = value; } }

    /// <summary>
    /// Gets or sets a <see cref="TalvelixFormulaParam"/> instance containing a value and a literal/reference flag for the Account part of the formula.
    /// </summary>
    public TalvelixFormulaParam Account { get { return m_account; } set { m_account = value; } }

    /// <summary>
    /// Gets or sets a <see cref="TalvelixFormulaParam"/> instance containing a value and a literal/reference flag for the Counterpart part of the formula.
    /// </summary>
    public TalvelixFormulaParam Counterpart { get { return m_counterpart; } set { m_counterpart = value; } }

    /// <summary>
    /// Gets or sets a <see cref="TalvelixFormulaParam"/> instance containing a value and a literal/reference flag for the Source part of the formula.
    /// </summary>
    public TalvelixFormulaParam Source { get { return m_source; } set { m_source = value; } }

    /// <summary>
    /// Gets or sets the display name for the field.
    /// </summary>
    /// <value>
    /// The name of the field as seen in the Add-in.
    /// </value>
    public string FieldDisplayName
    {
      get
      {
        // A stored display name wins only when the OutputDisplayNames preference is on. Otherwise
        // the name is derived from Field, which must then be set.
        if (!string.IsNullOrEmpty(m_fieldDisplayName) && Preferences.getInstance().OutputDisplayNames) return m_fieldDisplayName;

        if (m_field.IsLiteral)
        {
          string result = string.Empty;
          if (m_field.Value != null)
          {
            // A literal field drops everything up to its first dot. Price.Close gives Close, A.B.C
            // gives B.C, and a trailing dot gives an empty name. References are returned
            // unchanged.
            int dot = m_field.Value.IndexOf('.');
            if (dot > -1)
            {
              result = m_field.Value.Substring(dot + 1, m_field.Value.Length - dot - 1);
            }
            else
            {
              result = m_field.Value;
            }
          }
          return result;
        }
        return m_field.Value;
      }
      set
      {
        // wouldn't normally use this, but may as well include for completeness.
        m_fieldDisplayName = value;
      }
    }
    #endregion

    #region public methods
    /// <summary>
    /// Emits =Wrapper(identifiers,fields[,start][,modifier][,filter]). Optional arguments are
    /// positional, so an empty slot is kept whenever a later one is present. Wrapper DxBulk,
    /// literals ISIN=X and PX, and filter reference B2 give =DxBulk("ISIN=X","PX",,,B2). Identifier
    /// and field are always written, even when empty.
    /// </summary>
    public override string ToString()
    {
      string identifiers = string.Empty;
      string fields = string.Empty;
      string filter = string.Empty;
      string modifier = string.Empty;
      string startDate = string.Empty;

      if (m_filter != null && !string.IsNullOrEmpty(m_filter.Value))
      {
        if (m_filter.IsLiteral)
        {
          filter = string.Format(LITERAL_FIELD_CONJUNCTION, m_filter.Value);
        }
        else
        {
          filter = string.Format(REFERENCE_FIELD_CONJUNCTION, m_filter.Value);
        }
      }
      if (m_modifier != null && !string.IsNullOrEmpty(m_modifier.Value))
      {
        if (m_modifier.IsLiteral)
        {
          modifier = string.Format(LITERAL_FIELD_CONJUNCTION, m_modifier.Value);
        }
        else
        {
          modifier = string.Format(REFERENCE_FIELD_CONJUNCTION, m_modifier.Value);
        }
      }
      else if (!string.IsNullOrEmpty(filter))
      {
        // This empty placeholder holds the filter in fifth position.
        modifier = ",";
      }
      if (m_startDate != null && !string.IsNullOrEmpty(m_startDate.Value))
      {
        if (m_startDate.IsLiteral)
        {
          startDate = string.Format(LITERAL_FIELD_CONJUNCTION, m_startDate.Value);
        }
        else
        {
          startDate = string.Format(REFERENCE_FIELD_CONJUNCTION, m_startDate.Value);
        }
      }
      else if (!string.IsNullOrEmpty(modifier))
      {
        // Also triggered by the modifier placeholder, so a filter on its own gives two empty
        // slots.
        startDate = ",";
      }
      if (m_identifier != null && !string.IsNullOrEmpty(m_identifier.Value))
      {
        if (m_identifier.IsLiteral)
        {
          // Literal identifiers are stored without quotes, so the quotes are added here.
          // References are written bare.
          identifiers = string.Format("\"{0}\"", m_identifier.Value);
        }
        else
        {
          identifiers = m_identifier.Value;
        }
      }
      if (m_field != null && !string.IsNullOrEmpty(m_field.Value))
      {
        if (m_field.IsLiteral)
        {
          fields = string.Format("\"{0}\"", m_field.Value);
        }
        else
        {
          fields = m_field.Value;
        }
      }

      return string.Format("={0}({1},{2}{3}{4}{5})", m_wrapperName, identifiers, fields, startDate, modifier, filter);
    }

    public static TalvelixFormulaParams FromString(string formula)
    {
      // Null, empty or non-matching text returns null rather than throwing.
      TalvelixFormulaParams result = null;
      if (!string.IsNullOrEmpty(formula))
      {
        Match match = Regex.Match(formula, m_regExp);
        if (match.Success)
        {
          result = new TalvelixFormulaParams();
          // The function name keeps the case it was typed in.
          result.WrapperName = match.Groups["function"].Value;
          string paramList = match.Groups["params"].Value;

          FromIdentifierString(result, paramList);
        }
      }
      return result;
    }

    public static void FromIdentifierString(TalvelixFormulaParams formulaParams, string identifierParams)
    {
      FromIdentifierString(formulaParams, identifierParams, false);
    }
    /// <summary>
    /// Splits on commas outside quotes and parentheses and assigns segments by position: 0
    /// identifier, 1 field, 2 start date, 3 modifier, 4 filter. Further segments are dropped. Only
    /// properties whose segment is present are set, so earlier values on formulaParams survive.
    /// identifierParams must not be null.
    /// </summary>
    public static void FromIdentifierString(TalvelixFormulaParams formulaParams, string identifierParams, bool forceIsLiteral)
    {
      Dictionary<ParamPart, ParamValueDescriptor> identifierSegments = new Dictionary<ParamPart, ParamValueDescriptor>();
      int stringLit = 0;
      int parenth = 0;
      int field = 0;
      StringBuilder temp = new StringBuilder();
      // The loop runs one step past the end so that the last segment is flushed as if a comma
      // followed it. An empty list still yields one empty identifier segment.
      for (int i = 0; i <= identifierParams.Length; i++)
      {
        if (i == identifierParams.Length || identifierParams[i] == ',')
        {
          if (stringLit == 0 && parenth == 0)
          {
            //split by comma and assign to object
            string trimmedParam = temp.ToString().Trim();
            string value = trimmedParam;
            // Unless forced, only text wholly inside one pair of quotes is literal. "PX" is
            // literal, while PX and A1 are references.
            bool isLiteral = forceIsLiteral ? forceIsLiteral : ExcelValueIsLiteral(value);

            // One leading and one trailing quote are stripped, so literals are stored bare and
            // ToString adds the quotes back.
            if (value.StartsWith("\""))
            {
              value = value.Remove(0, 1);
            }
            if (value.EndsWith("\""))
            {
              value = value.Remove(value.Length - 1, 1);
            }

              TalvelixFormulaParam param = new TalvelixFormulaParam(value, isLiteral);

            switch (field)
            {
              case 0:
                bool success = true;
                string instrumentType = null;
                // Identifier text is a semicolon-separated list of KEY=value pairs.
                // TICKER=ABC;MARKET=XYZ gives InstrumentIdType TICKER, InstrumentId ABC and Market
                // XYZ. Keys match in any case, and the id type keeps the spelling typed.
                string[] identifierParts = value.Split(';');
                if (isLiteral)
                {
                  formulaParams.Identifier = new TalvelixFormulaParam(value, isLiteral);
                }
                else
                {
                  // A reference identifier keeps its quotes, so an expression such as "ISIN="&A1
                  // is written back unchanged by ToString, which emits references bare.
                  formulaParams.Identifier = new TalvelixFormulaParam(trimmedParam, isLiteral);
                }

                if (identifierParts.Length > 0)
                {
                  foreach (string instrumentProperty in identifierParts)
                  {
                    string[] setting = instrumentProperty.Split('=');
                    // A pair without exactly one '=' is skipped without clearing success, so a
                    // bare code or a value containing '=' is ignored.
                    if (setting.Length == 2)
                    {
                      switch (setting[0].ToUpper())
                      {
                        case "ANY":
                        case "DXLID":
                        case "ISIN":
                        case "SEDOL":
                        case "CUSIP":
                        case "QUICK":
                        case "TICKER":
                          // Dictionary.Add throws ArgumentException on a repeated key. Two id
                          // keys, such as ISIN and TICKER, or a repeated MARKET make the parse
                          // throw here.
                          identifierSegments.Add(ParamPart.InstrumentIdType, new ParamValueDescriptor(setting[0]));
                          identifierSegments.Add(ParamPart.InstrumentId, new ParamValueDescriptor(setting[1]));
                          break;
                        case "INSTRUMENTTYPE":
                          instrumentType = setting[1];
                          break;
                        case "RANK":
                          identifierSegments.Add(ParamPart.Rank, new ParamValueDescriptor(setting[1]));
                          break;
                        case "RANKTYPE":
                          identifierSegments.Add(ParamPart.RankType, new ParamValueDescriptor(setting[1]));
                          break;
                        case "MARKET":
                          identifierSegments.Add(ParamPart.Market, new ParamValueDescriptor(setting[1]));
                          break;
                        case "AUTH":
                          identifierSegments.Add(ParamPart.Authority, new ParamValueDescriptor(setting[1]));
                          break;
                        case "ENTITY":
                          identifierSegments.Add(ParamPart.Entity, new ParamValueDescriptor(setting[1]));
                          break;
                        case "ACCOUNT":
                          identifierSegments.Add(ParamPart.Account, new ParamValueDescriptor(setting[1]));
                          break;
                        case "COUNTERPART":
                          identifierSegments.Add(ParamPart.Counterpart, new ParamValueDescriptor(setting[1]));
                          break;
                        case "SOURCE":
                          identifierSegments.Add(ParamPart.Source, new ParamValueDescriptor(setting[1]));
                          break;
                        default:
                          // An unknown key blocks every part value below, but Identifier has
                          // already been set above.
                          success = false;
                          break;
                      }
                    }
                  }
                }
                else {
                  success = false;
                }

                if (success) //do not assign part-values if something doesn't match
                {
                  // Only keys that are present overwrite; absent ones leave earlier values in
                  // place.
                  if (identifierSegments.ContainsKey(ParamPart.InstrumentId))
                  {
                    formulaParams.InstrumentId = new TalvelixFormulaParam(identifierSegments[ParamPart.InstrumentId]);
                  }
                  if (identifierSegments.ContainsKey(ParamPart.InstrumentIdType))
                  {
                    formulaParams.InstrumentIdType = new TalvelixFormulaParam(identifierSegments[ParamPart.InstrumentIdType]);
                  }
                  if (identifierSegments.ContainsKey(ParamPart.Rank))
                  {
                    formulaParams.Rank = new TalvelixFormulaParam(identifierSegments[ParamPart.Rank]);
                  }
                  if (identifierSegments.ContainsKey(ParamPart.RankType))
                  {
                    formulaParams.RankType = new TalvelixFormulaParam(identifierSegments[ParamPart.RankType]);
                  }
                  if (identifierSegments.ContainsKey(ParamPart.Market))
                  {
                    formulaParams.Market = new TalvelixFormulaParam(identifierSegments[ParamPart.Market]);
                  }
                  if (identifierSegments.ContainsKey(ParamPart.Authority))
                  {
                    formulaParams.Authority = new TalvelixFormulaParam(identifierSegments[ParamPart.Authority]);
                  }
                  if (identifierSegments.ContainsKey(ParamPart.Entity))
                  {
                    formulaParams.Entity = new TalvelixFormulaParam(identifierSegments[ParamPart.Entity]);
                  }
                  if (identifierSegments.ContainsKey(ParamPart.Account))
                  {
                    formulaParams.Account = new TalvelixFormulaParam(identifierSegments[ParamPart.Account]);
                  }
                  if (identifierSegments.ContainsKey(ParamPart.Counterpart))
                  {
                    formulaParams.Counterpart = new TalvelixFormulaParam(identifierSegments[ParamPart.Counterpart]);
                  }
                  if (identifierSegments.ContainsKey(ParamPart.Source))
                  {
                    formulaParams.Source = new TalvelixFormulaParam(identifierSegments[ParamPart.Source]);
                  }
                  // Always assigned on success, with a null value when no INSTRUMENTTYPE key was
                  // given, and the setter then normalises it. The literal flag is that of the
                  // whole identifier segment.
                  formulaParams.InstrumentType = new TalvelixFormulaParam(instrumentType, isLiteral);

                }
                break;
              case 1:
                formulaParams.Field = param;
                break;
              case 2:
                formulaParams.StartDate = param;
                break;
              case 3:
                formulaParams.Modifier = param;
                break;
              case 4:
                formulaParams.Filter = param;
                break;
            }
            // Every segment advances the position, empty ones included. For A1,"PX",,,B2 the
            // filter becomes B2, and the start date and modifier get empty values.
            field++;
            temp = new StringBuilder();
            // Leaving here is needed because at i equal to Length the character reads below would
            // run past the end.
            if (i == identifierParams.Length) break;
            continue;
          }
        }
        if (i == identifierParams.Length) break;
        // Quotes toggle in and out of a string so that a comma inside "a,b" stays in the segment.
        // A doubled quote toggles twice and changes nothing.
        if (identifierParams[i] == '\"')
        {
          if (stringLit == 0)
          {
            stringLit++;
          }
          else
          {
            stringLit--;
          }

        }
        // The depth count keeps commas inside nested calls, such as F(x,y), in one segment.
        if (identifierParams[i] == '(')
        {
          parenth++;
        }
        if (identifierParams[i] == ')')
        {
          parenth--;
        }
        temp.Append(identifierParams[i]);
      }
    }
    /// <summary>
    /// Text typed in a text box with no quote at all counts as literal, so PX is literal here but a
    /// reference when it comes from Excel.
    /// </summary>
    public static bool TextBoxValueIsLiteral(string value) {
      return IsLiteral(value, true);
    }

    /// <summary>
    /// Excel text is literal only when wrapped in one pair of quotes with at least one character
    /// between them. Neither "" nor "a""b" qualifies.
    /// </summary>
    public static bool ExcelValueIsLiteral(string value)
    {
      return IsLiteral(value, false);
    }

    /// <summary>
    /// Every part of the pattern is optional, so bare letters such as AB, digits such as 12, and
    /// $B$2:C10 all match. Three-letter columns and sheet-qualified references such as Sheet1!A1 do
    /// not.
    /// </summary>
    public static bool IsExcelReference(string value) {
      if (string.IsNullOrEmpty(value)) return false;

      string refExp = @"^\$?([A-Za-z]{0,2})\$?([0-9]{0,5}):?\$?([A-Za-z]{0,2})\$?([0-9]{0,5})$";
        return Regex.IsMatch(value, refExp);
    }

    private static bool IsLiteral(string value, bool isTextBoxValue)
    {
      // A null value throws inside the try, and the error is caught, logged and reported as not
      // literal.
      try
      {  
        const string regExFormula = @"^""[^""]+""$";
        if (isTextBoxValue)
        {
          return !value.Contains(@"""") || Regex.IsMatch(value, regExFormula);
        }
        else
        {
          return Regex.IsMatch(value, regExFormula);
        }
      }
      catch (Exception ex)
      {
        AddinHelper.LogError(ex);
        return false;
      }
    }
    #endregion
  }
}
