namespace Rules
{
    /// <summary>
    /// Which hangers a placement rule's conditions are for: one hanger per run, a hanger shared by
    /// several runs, or duct hangers, whose conditions are kept per duct shape. ANY accepts all.
    /// </summary>
    public enum HangerRuleAssignment
    {
        SINGLE,
        MUlTIPLE,
        DUCTS,
        ANY
    }

    /// <summary>
    /// Duct shape a duct condition is for. NONE is an element with no duct shape (no restriction);
    /// All marks conditions of rules that are not duct rules.
    /// </summary>
    public enum DuctShapeType
    {
        NONE,
        SQUARE,
        ROUND,
        OVAL,
        FLEX,
        All
    }

    /// <summary>
    /// Which size of the element the condition sizes are compared with: the width, the diameter of
    /// round elements, or the perimeter (width plus height).
    /// </summary>
    public enum SizeType
    {
        WIDTH,
        DIAMETER,
        PERIMETER
    }

    /// <summary>
    /// The kinds of rule sets the rules window edits.
    /// </summary>
    public enum RuleTypes
    {
        Placement,
        FieldCut
    }
}
