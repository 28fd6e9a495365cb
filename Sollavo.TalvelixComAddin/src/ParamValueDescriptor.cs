/*
 * Holds a parameter value with a flag marking it literal or not; the one-argument constructor
 * derives both from marked text, and the two-argument one stores them as given.
 */
namespace Sollavo.TalvelixComAddin
{
  public class ParamValueDescriptor
  {
    private string m_value;
    private bool m_isLiteral = true;

    public ParamValueDescriptor(string value)
    {
      this.m_value = this.GetCleanValue(value, out m_isLiteral);
    }

    public ParamValueDescriptor(string value, bool isLiteral)
    {
      this.m_value = value;
      this.m_isLiteral = isLiteral;
    }

    private string GetCleanValue(string value, out bool isLiteral)
    {
      // Either marker at an end clears the flag, and then every occurrence of both markers is
      // removed, so "&A1&" becomes A1.
      if (value.StartsWith("\"&") || value.EndsWith("&\""))
      {
        isLiteral = false;
        value = value.Replace("\"&", string.Empty);
        value = value.Replace("&\"", string.Empty);
        return value;
      }

      isLiteral = true;
      return value;
    }

    public string Value
    {
      get
      {
        return this.m_value;
      }
      set
      {
        this.m_value = value;
      }
    }

    public bool IsLiteral
    {
      get
      {
        return this.m_isLiteral;
      }
      set
      {
        this.m_isLiteral = value;
      }
    }
  }
}
