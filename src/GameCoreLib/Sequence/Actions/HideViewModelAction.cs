namespace GalsaNia.GameCoreLib.Sequence.Actions
{
    public class HideViewModelAction : SeqAction
    {
        public string ViewModelId { get; set; }

        // done when the view model has been hidden
        protected override void Start()
        {
        }
    }
}
