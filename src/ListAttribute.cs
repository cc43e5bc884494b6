// Inspector hint: the field is shown as an editable list.
[System.AttributeUsage(System.AttributeTargets.Field)]
public class ListAttribute : System.Attribute
{
}
