using NinjaCrash.Game;

namespace NinjaCrash.Game.Gui {
    public sealed partial class Menu {
        private readonly Audio _audio;
        private int _selectedIndex;
        private bool _visible;

        public int SelectedId { get; }

        public int SelectedIndex {
            get {
                return _selectedIndex;
            }
        }

        public bool Visible {
            get {
                return _visible;
            }
        }

        public void Show() {
            if (!_visible) {
                ShowImpl();
                _visible = true;
            }
        }

        public void Hide() {
            if (_visible) {
                HideImpl();

                if (_confirmationPrompt != null) {
                    _confirmationPrompt.Dispose();
                    _confirmationPrompt = null;
                }

                _visible = false;
            }
        }
    }
}
