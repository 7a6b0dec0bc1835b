using Microsoft.Xna.Framework.Graphics;
using NinjaCrash.Circus;
using NinjaCrash.Settings;
using NinjaCrash.Templates.Graphics;
using ScreenTemplate = NinjaCrash.Templates.ScreenTemplate;

namespace NinjaCrash.Game.Gui
{
    public sealed partial class Screen
    {
        #region ScreenItems

        private abstract partial class AbstractFocusableScreenItem<T> : IScreenItem 
            where T : ScreenTemplate.AbstractScreenItemTemplate
        {
            bool IScreenItem.IsFocusable { get { return true; } }
        }

        private sealed partial class NumericScreenItem : AbstractFocusableScreenItem<ScreenTemplate.NumericTemplate>
        {
            protected override bool Click()
            {
                Next();
                return false;
            }

            public override int Value
            {
                get { return _value; }
                set
                {
                    if (_visible)
                    {
                        HideImpl();
                        _value = value;
                        ShowImpl();
                    }
                    else
                    {
                        _value = value;
                    }
                }
            }
        }

        private abstract partial class AbstractListScreenItem : AbstractFocusableScreenItem<ScreenTemplate.AbstractListTemplate>
        {
            protected override void HideImpl() { _selected.Dispose(); }
        }

        private sealed partial class ScrollableListScreenItem : AbstractListScreenItem
        {
            protected override bool Click()
            {
                Next();
                return false;
            }
        }

        private sealed partial class CommandListScreenItem : AbstractListScreenItem
        {
            protected override void Prev() { }
            protected override void Next() { }
        }

        private sealed partial class CommandScreenItem : AbstractFocusableScreenItem<ScreenTemplate.CommandTemplate>
        {
            protected override void ShowImpl() { }
            protected override void HideImpl() { }
            protected override void Next() { }
            protected override void Prev() { }
            public override int Value { get { return 0; } set { } }
        }

        #endregion
    }
}
