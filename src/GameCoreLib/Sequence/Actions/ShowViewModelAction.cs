namespace GalsaNia.GameCoreLib.Sequence.Actions
{
    public class ShowViewModelAction : SeqAction
    {
        public string ViewModelId { get; set; }

        // done when the view model has been shown
        protected override void Start()
        {
        }
    }
}
