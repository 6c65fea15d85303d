// Stand-in for Windows.UI.Popups (WinRT): message dialogs answered by the host's scripted user.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.UI.Popups
{
    public delegate void UICommandInvokedHandler(IUICommand command);

    public interface IUICommand
    {
        UICommandInvokedHandler Invoked { get; set; }

        string Label { get; set; }
    }

    public sealed class UICommand : IUICommand
    {
        public UICommand(string label)
        {
            Label = label;
        }

        public UICommand(string label, UICommandInvokedHandler action)
        {
            Label = label;
            Invoked = action;
        }

        public UICommandInvokedHandler Invoked { get; set; }

        public string Label { get; set; }
    }

    public sealed class MessageDialog
    {
        public static readonly Queue<string> NextAnswers = new Queue<string>();

        public static readonly List<MessageDialog> Shown = new List<MessageDialog>();

        public MessageDialog(string content)
            : this(content, "")
        {
        }

        public MessageDialog(string content, string title)
        {
            Content = content;
            Title = title;
        }

        public string Content { get; set; }

        public string Title { get; set; }

        public IList<IUICommand> Commands { get; } = new List<IUICommand>();

        public uint DefaultCommandIndex { get; set; }

        public IAsyncOperation<IUICommand> ShowAsync()
        {
            lock (Shown)
            {
                Shown.Add(this);
            }
            return ShowCoreAsync().AsAsyncOperation();
        }

        private async Task<IUICommand> ShowCoreAsync()
        {
            await Task.Yield();
            var command = Pick();
            if (command.Invoked != null)
            {
                command.Invoked(command);
            }
            return command;
        }

        private IUICommand Pick()
        {
            if (Commands.Count == 0)
            {
                return new UICommand("Close");
            }
            string answer = null;
            lock (NextAnswers)
            {
                if (NextAnswers.Count > 0)
                {
                    answer = NextAnswers.Dequeue();
                }
            }
            if (answer != null)
            {
                foreach (var command in Commands)
                {
                    if (string.Equals(command.Label, answer, StringComparison.OrdinalIgnoreCase))
                    {
                        return command;
                    }
                }
                throw new InvalidOperationException("The dialog \"" + Content + "\" has no command \"" + answer + "\".");
            }
            return Commands[DefaultCommandIndex < Commands.Count ? (int)DefaultCommandIndex : 0];
        }
    }
}
