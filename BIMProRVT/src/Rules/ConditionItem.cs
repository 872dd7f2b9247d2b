
/*
 * Declares two small enums: condition operators and condition types.
 */
namespace Rules
{
    public enum ConditionOperators
    {
        TO,
        ONLY
    }

    public enum ConditionsTypes
	{
        Services,
        Parameters
	}

}
