// Stands in for Telerik UI for Blazor (Telerik.Blazor.ButtonType): the type a TelerikButton renders.
namespace Telerik.Blazor
{
    public enum ButtonType { Button, Submit, Reset }
}
