// Stands in for Telerik UI for Blazor (Telerik.Blazor.Components.DialogFactory): the confirm dialog
// the pages await through the cascaded DialogFactory; TelerikRootComponent shows it and answers it.
namespace Telerik.Blazor.Components
{
    public class DialogFactory
    {
        private readonly Func<Task> changed;
        private TaskCompletionSource<bool> answer;

        public DialogFactory(Func<Task> changed)
        {
            this.changed = changed;
        }

        public string Title { get; private set; }
        public string Text { get; private set; }
        public bool IsOpen => answer != null;

        public async Task<bool> ConfirmAsync(string text, string title = null)
        {
            answer?.TrySetResult(false);
            answer = new TaskCompletionSource<bool>();
            Text = text;
            Title = title;
            var pending = answer.Task;
            await changed();
            return await pending;
        }

        public async Task CloseAsync(bool confirmed)
        {
            var pending = answer;
            answer = null;
            await changed();
            pending?.TrySetResult(confirmed);
        }
    }
}
