/*
 * Declares the delegate types passed around as callbacks: parameterless getters and actions,
 * tagged object and toggle handlers, tooltip and selector handlers, and a navigation node filter.
 */
namespace MeldeMex
{
    public delegate void VoidCallback();

    public delegate bool BoolCallback();

    public delegate string StringCallback();

    public delegate float FloatCallback();

    public delegate void ObjectCallback(object tag);

    public delegate void ToggleCallback(object tag, bool value);

    public delegate GuiLayout TooltipCallback(string tooltip);

    public delegate void SelectorCallback(GuiSelector selector, object tag, int index);

    public delegate bool NodeValidationPredicate(NavigationNode node);
}
