namespace Sollavo.TalvelixComAddin
{
  using Sollavo.TalvelixClientCommon;
  using Sollavo.TalvelixClientCommon.DataModel;
  using Sollavo.Util.BaseTypes;

  /// <summary>
  /// Contains a value and a boolean which indicates whether the value is a literal or a reference.
  /// </summary>
  public class TalvelixFormulaParam
  {
    #region private fields
    /// <summary>
    /// Literal text is held without its surrounding quotes and references as written, because
    /// TalvelixFormulaParams.ToString adds the quotes back. Null is allowed and is treated as empty
    /// there.
    /// </summary>
    private string m_value;
    /// <summary>
    /// True when Value is quoted text. False when it is a cell reference or an expression written
    /// bare.
    /// </summary>
    private bool m_isLiteral;
    /// <summary>
    /// Null when the instance is built through one of the shorter constructors.
    /// </summary>
    private string m_supplementaryDisplayName;
    #endregion private fields

    #region contructors
    /// <summary>
    /// Initialises an instance specifying a ParamValueDescriptor
    /// </summary>
    /// <param name="descriptor">The descriptor of the value</param>
    public TalvelixFormulaParam(ParamValueDescriptor descriptor) : this(descriptor.Value, descriptor.IsLiteral)
    {
    }

    /// <summary>
    /// Initialises an instance specifying a value and whether it is a literal or not
    /// </summary>
    /// <param name="value">The value</param>
    /// <param name="isLiteral">Whether the value is a liheral or a reference</param>
    public TalvelixFormulaParam(string value, bool isLiteral)
      : this(value, isLiteral, null)
    {
    }

    /// <summary>
    /// Initialises an istance specifying the value and whether it's a litral and a supplementary display name.
    /// </summary>
    /// <param name="value">The value</param>
    /// <param name="isLiteral">Whether it's a literal value.</param>
    /// <param name="supplementaryDisplayName">The supplementary display name of the value.</param>
    public TalvelixFormulaParam(string value, bool isLiteral, string supplementaryDisplayName)
    {
      this.m_value = value;
      this.m_isLiteral = isLiteral;
      this.m_supplementaryDisplayName = supplementaryDisplayName;
    }
    #endregion constructors

    #region public properties
    /// <summary>
    /// Gets or sets the value.
    /// </summary>
    public string Value { get { return m_value; } set { m_value = value; } }

    /// <summary>
    /// Gets or sets a value indicating whether it's a literal
    /// </summary>
    public bool IsLiteral { get { return this.m_isLiteral; } set { this.m_isLiteral = value; } }

    /// <summary>
    /// Gets or sets the supplementary display name.
    /// </summary>
    public string SupplementaryDisplayName { get { return m_supplementaryDisplayName; } set { m_supplementaryDisplayName = value; } }
    #endregion public properties

    #region Clone
    /// <summary>
    /// Returns a copy of the parameter
    /// </summary>
    /// <returns>A new instance with similar values.</returns>
    public TalvelixFormulaParam Clone()
    {
      // Strings are immutable, so the copy shares no mutable state. Changing Value or IsLiteral on
      // either instance leaves the other as it was.
      return new TalvelixFormulaParam(m_value, m_isLiteral, m_supplementaryDisplayName);
    }
    #endregion Clone
  }
}
