/// <summary>
/// One configuration value as text; AppConfiguration parses it to the type asked for.
/// </summary>
public class EligibilityConclusionString
{
    private string m_value;

    public EligibilityConclusionString(string value)
    {
        m_value = value;
    }

    public string GetValue()
    {
        return m_value;
    }
}
