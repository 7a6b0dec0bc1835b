#region Using

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using NinjaCrash;
using NinjaCrash.Game;
using NinjaCrash.Game.Gui;
using NinjaCrash.Video;

#endregion

namespace NinjaCrash.Game.Gui {
    public sealed class Screen {
        private readonly Audio _audio;
        private int _focusedItemIndex;
        private bool _visible;

        public bool Visible {
            get {
                return _visible;
            }
        }

        private sealed class BreakScreenItem : Screen.IScreenItem {
            void Screen.IScreenItem.Show(bool hasFocus) {
            }

            void Screen.IScreenItem.Hide() {
            }

            bool Screen.IScreenItem.IsFocusable {
                get {
                    return false;
                }
            }

            void Screen.IScreenItem.Next() {
            }

            void Screen.IScreenItem.Prev() {
            }

            bool Screen.IScreenItem.Click() {
                return false;
            }

            int Screen.IScreenItem.Value {
                get {
                    return 0;
                }
                set {
                }
            }

            bool Screen.IScreenItem.Enabled {
                get {
                    return false;
                }
                set {
                }
            }
        }

        private interface IScreenItem {
            bool IsFocusable { get; }

            void Show(bool hasFocus);

            void Hide();

            void Next();

            void Prev();

            bool Click();

            int Value { get; set; }
            bool Enabled { get; set; }
        }
    }
}
