/*
 * Holds a label and a value; its text form is the label alone.
 */
namespace DD.ViewModels;

public class PropertiesItem
{
    public string Label { get; set; }
    public object Value { get; set; }

    public override string ToString()
    {
        return Label;
    }
}
