/*
 * Empty view model with only a parameterless constructor and no state.
 */
namespace BrakeBiasHelper.ViewModels
{
    public class WidgetViewModel
    {
        public WidgetViewModel() { }
    }
}
