/*
 * Names four kinds of attribute value; numbering starts at 1, so the default zero names no member.
 */
namespace ELDANOR.Common.ADAttributes
{
    public enum ADAttributeTypeName
    {
        StringValue = 1,
        IntegerValue = 2,
        BooleanValue = 3,
        MultiValue = 4
    }
}
