/*
 * Tests the keyboard view model that KeyboardFactory builds from an XML layout. The tests cover
 * the parsing of views, groups and keys, the events each key kind raises, the shift modifier and
 * toggle keys, navigation with history, the paging of predictions, style packs and style triggers,
 * and the rejection of malformed layouts. Most tests load the one inline layout, a 3 × 4 grid with
 * a 'letters' view of ten keys and a 'numbers' view of two.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Briteza.Common.Logging;
using Briteza.Keyboard.Core;
using Briteza.Keyboard.Core.ViewModel;
using Briteza.Keyboard.Core.ViewModel.KeyViewModels;
using Briteza.Keyboard.Core.ViewModel.Style;
using Briteza.Keyboard.Core.ViewModel.Style.StylePacks;
using Briteza.Keyboard.Core.ViewModel.Style.StyleSelectors;
using Briteza.Keyboard.Core.ViewModel.Style.Utilities;
using Xunit;

namespace Briteza.Tests.KeyboardCore
{
    public class KeyboardViewModelTests
    {
        /// <summary>
        /// Prediction keys are declared p2 before p1 and take their place from Order. Key 'a' has a
        /// Shift modifier that points to 'A', and 'nowhere' navigates to a view the layout lacks.
        /// Style ids come either from the key element ('a') or from the view's reference ('shift');
        /// the 'numbers' view names a style that exists in no pack.
        /// </summary>
        private const string Layout = @"<Layout Id='test' Rows='3' Columns='4'>
  <Version><Number>1.5</Number></Version>
  <Language><Name>English</Name><Code>en</Code></Language>
  <TextKeys>
    <TextKey Id='a' Label='a' Text='a' Style='DarkKey'><Modifiers><Shift KeyRef='A' /></Modifiers></TextKey>
    <TextKey Id='A' Label='A' Text='A' />
    <TextKey Id='1' Label='1' Text='1' Icon='one' />
  </TextKeys>
  <CommandKeys>
    <CommandKey Id='shift' Label='Shift' Command='Modifier.Shift' Toggles='true' />
    <CommandKey Id='lock' Label='Lock' Command='Function.Lock' Toggles='true' />
    <CommandKey Id='numbers' Command='Navigate.numbers' />
    <CommandKey Id='nowhere' Command='Navigate.nowhere' />
    <CommandKey Id='back' Command='Navigate.Back' />
    <CommandKey Id='previous' Command='PredictionScrolling.Previous' />
    <CommandKey Id='next' Command='PredictionScrolling.Next' />
  </CommandKeys>
  <PredictionKeys>
    <PredictionKey Id='p2' Order='2' />
    <PredictionKey Id='p1' Order='1' />
  </PredictionKeys>
  <Views>
    <View Id='letters'>
      <TextKeyRef KeyRef='a' Row='1' Column='0' RowSpan='2' />
      <CommandKeyRef KeyRef='shift' Row='1' Column='1' Style='NavigationKey' />
      <CommandKeyRef KeyRef='lock' Row='1' Column='2' />
      <CommandKeyRef KeyRef='numbers' Row='1' Column='3' />
      <CommandKeyRef KeyRef='nowhere' Row='2' Column='1' />
      <CommandKeyRef KeyRef='back' Row='2' Column='2' />
      <CommandKeyRef KeyRef='previous' Row='0' Column='0' />
      <CommandKeyRef KeyRef='next' Row='0' Column='3' />
      <PredictionKeyRef KeyRef='p2' Row='0' Column='2' />
      <PredictionKeyRef KeyRef='p1' Row='0' Column='1' />
      <Groups><Group Name='row' Order='1'><KeyRef Ref='a' /><KeyRef Ref='shift' Order='1' /><Group Name='inner' /></Group></Groups>
    </View>
    <View Id='numbers'>
      <TextKeyRef KeyRef='1' Row='1' Column='0' ColumnSpan='3' Style='unknown' />
      <CommandKeyRef KeyRef='back' Row='2' Column='0' />
    </View>
  </Views>
</Layout>";

        /// <summary>
        /// Parses the layout from an in-memory UTF-8 stream and discards log output. A given style
        /// provider is used in place of the default one.
        /// </summary>
        private static IKeyboardViewModel Load(string layout = Layout, IKeyStyleProvider<IKeyStyle> styles = null)
        {
            var keyboard = KeyboardFactory.Create(new TextWriterLog(TextWriter.Null), keyStyleProvider: styles);
            keyboard.Load(new MemoryStream(Encoding.UTF8.GetBytes(layout)));
            return keyboard;
        }

        /// <summary>
        /// Keys holds only the current view's keys. Single throws if the id is missing there or
        /// appears twice.
        /// </summary>
        private static IKeyViewModel Key(IKeyboardViewModel keyboard, string id) => keyboard.Keys.Single(key => key.Id == id);

        private static void Activate(IKeyboardViewModel keyboard, string id) => Key(keyboard, id).ActivatedCommand.Execute(null);

        /// <summary>
        /// Loading from a file with a start view opens that view; without one, the first view,
        /// 'letters', opens. The group lists 'a' and 'shift' by reference. 'a' spans two rows and
        /// keeps the default column span of 1. IsToggled is null on keys that don't toggle and
        /// false on toggles not yet activated.
        /// </summary>
        [Fact]
        public void LoadsALayoutWithItsViewsGroupsAndKeys()
        {
            var path = Path.GetTempFileName();
            File.WriteAllText(path, Layout);
            var keyboard = KeyboardFactory.Create(new TextWriterLog(TextWriter.Null));
            keyboard.Load(new Uri(path), "numbers");
            Assert.Equal("numbers", keyboard.ViewId);

            keyboard = Load();
            Assert.Equal("test", keyboard.LayoutId);
            Assert.Equal(("English", "en"), (keyboard.Language.Name, keyboard.Language.Code));
            Assert.Equal((3, 4), (keyboard.Rows, keyboard.Columns));
            Assert.Equal(new[] { "letters", "numbers" }, keyboard.ViewIds);
            Assert.Equal("letters", keyboard.ViewId);
            var group = Assert.Single(keyboard.Groups);
            Assert.Equal(new[] { "a", "shift" }, group.Keys.Select(key => key.Key));
            Assert.Equal("inner", Assert.Single(group.Subgroups).Name);

            Assert.Equal(10, keyboard.Keys.Count);
            var a = Key(keyboard, "a");
            Assert.Equal((1, 0, 2, 1, "a"), (a.Row, a.Column, a.RowSpan, a.ColumnSpan, a.Label));
            Assert.Null(a.IsToggled);
            Assert.False(Key(keyboard, "shift").IsToggled);

            keyboard.Navigate("numbers");
            var one = Key(keyboard, "1");
            Assert.Equal((0, 3, "1", "one"), (one.Column, one.ColumnSpan, one.Label, one.Icon));
        }

        /// <summary>
        /// The handlers record each event in the order raised. With no modifier active, 'a' is
        /// entered as itself. 'hello' from SetPredictions lands on p1, the key with Order 1.
        /// </summary>
        [Fact]
        public void KeyCommandsRaiseTheKeyEventsOfEachKind()
        {
            var keyboard = Load();
            var raised = new List<string>();
            keyboard.TextKeyDown += (s, e) => raised.Add("text down " + e.Key.Id);
            keyboard.TextKeyUp += (s, e) => raised.Add("text up " + e.Key.Id);
            keyboard.TextKeyActivated += (s, e) => raised.Add($"text {e.Key.Text} as {e.EffectiveKey.Text}, shift {e.Modifiers.Shift}");
            keyboard.CommandKeyDown += (s, e) => raised.Add("command down " + e.Key.Command);
            keyboard.CommandKeyActivated += (s, e) => raised.Add("command " + e.Key.Command);
            keyboard.PredictionKeyUp += (s, e) => raised.Add("prediction up " + e.Key.Id);
            keyboard.PredictionKeyActivated += (s, e) => raised.Add("prediction " + e.Key.Prediction);
            keyboard.SetPredictions(new[] { "hello" });

            Key(keyboard, "a").PressedCommand.Execute(null);
            Key(keyboard, "a").ReleasedCommand.Execute(null);
            Activate(keyboard, "a");
            Key(keyboard, "lock").PressedCommand.Execute(null);
            Activate(keyboard, "lock");
            Key(keyboard, "p1").ReleasedCommand.Execute(null);
            Activate(keyboard, "p1");

            Assert.Equal(new[]
            {
                "text down a", "text up a", "text a as a, shift False", "command down Function.Lock", "command Function.Lock",
                "prediction up p1", "prediction hello",
            }, raised);
        }

        /// <summary>
        /// Activating shift changes 'a' to show 'A' while ShowsEffectiveKeys is on; turning that
        /// off shows the key's own label. Navigation leaves the shift on. The next text key is
        /// entered shifted and releases the shift, so ModifierStateChanged fires twice, true then
        /// false. With StickyModifiers on, the shift stays through several text keys.
        /// </summary>
        [Fact]
        public void ShiftGivesTheShiftedKeyUntilTheNextKeyReleasesIt()
        {
            var keyboard = Load();
            var states = new List<bool>();
            keyboard.ModifierStateChanged += (s, e) => states.Add(e.Value.Shift);
            string entered = null;
            keyboard.TextKeyActivated += (s, e) => entered = e.EffectiveKey.Text;

            Activate(keyboard, "shift");
            Assert.True(keyboard.ModifierState.Shift);
            Assert.True(Key(keyboard, "shift").IsToggled);
            Assert.Equal("A", Key(keyboard, "a").Label);
            keyboard.ShowsEffectiveKeys = false;
            Assert.Equal("a", Key(keyboard, "a").Label);
            keyboard.ShowsEffectiveKeys = true;

            Activate(keyboard, "numbers");   // navigation keeps the modifiers
            keyboard.Navigate("letters");
            Assert.True(keyboard.ModifierState.Shift);

            Activate(keyboard, "a");
            Assert.Equal("A", entered);
            Assert.False(keyboard.ModifierState.Shift);
            Assert.False(Key(keyboard, "shift").IsToggled);
            Assert.Equal("a", Key(keyboard, "a").Label);
            Assert.Equal(new[] { true, false }, states);

            keyboard.StickyModifiers = true;
            Activate(keyboard, "shift");
            Activate(keyboard, "a");
            Activate(keyboard, "a");
            Assert.True(keyboard.ModifierState.Shift);
            Assert.Equal("A", entered);
        }

        /// <summary>
        /// Each activation of a toggling key flips it. A text key never gains a toggle state.
        /// </summary>
        [Fact]
        public void ToggleKeysFlipWhenActivated()
        {
            var keyboard = Load();
            Activate(keyboard, "lock");
            Assert.True(Key(keyboard, "lock").IsToggled);
            Activate(keyboard, "lock");
            Assert.False(Key(keyboard, "lock").IsToggled);
            Activate(keyboard, "a");
            Assert.Null(Key(keyboard, "a").IsToggled);
        }

        /// <summary>
        /// A back key with no history and a key that navigates to a missing view both stay on
        /// 'letters'. The first recorded id is 'letters', so a navigation that stays put can still
        /// raise ViewChanged. Calling Navigate with an unknown or blank id throws ArgumentException
        /// instead.
        /// </summary>
        [Fact]
        public void NavigationRebuildsTheKeysAndGoesBack()
        {
            var keyboard = Load();
            var views = new List<string>();
            keyboard.ViewChanged += (s, e) => views.Add(keyboard.ViewId);

            Activate(keyboard, "back");         // no history: stays
            Activate(keyboard, "nowhere");      // a view the layout lacks: stays
            Assert.Equal("letters", keyboard.ViewId);

            Activate(keyboard, "numbers");
            Assert.Equal(new[] { "1", "back" }, keyboard.Keys.Select(key => key.Id));
            Activate(keyboard, "back");
            Assert.Equal("letters", keyboard.ViewId);
            keyboard.Navigate("numbers");
            Assert.Equal(2, keyboard.Keys.Count);

            Assert.Equal(new[] { "letters", "numbers", "letters", "numbers" }, views);
            Assert.Throws<ArgumentException>(() => keyboard.Navigate("nowhere"));
            Assert.Throws<ArgumentException>(() => keyboard.Navigate(" "));
        }

        /// <summary>
        /// Two slots page through five predictions. Page 1 is one/two, page 2 three/four and page 3
        /// five/null. Previous on the first page and next on the last page change nothing. With
        /// scrolling disabled, next is ignored. New predictions restart at the first page, and
        /// GetPredictions returns the whole list.
        /// </summary>
        [Fact]
        public void PredictionsFillTheKeysInOrderAndPage()
        {
            var keyboard = Load();
            string[] Shown() => new[] { Key(keyboard, "p1").Label, Key(keyboard, "p2").Label };

            keyboard.SetPredictions(new[] { "one", "two", "three", "four", "five" });
            Assert.Equal(2, keyboard.PredictionSlots);
            Assert.True(keyboard.HasPredictionScrollingKeys);
            Assert.Equal(new[] { "one", "two" }, Shown());

            Activate(keyboard, "previous");
            Assert.Equal(new[] { "one", "two" }, Shown());
            Activate(keyboard, "next");
            Activate(keyboard, "next");
            Assert.Equal(new[] { "five", null }, Shown());
            Activate(keyboard, "next");
            Assert.Equal(new[] { "five", null }, Shown());
            Activate(keyboard, "previous");
            Assert.Equal(new[] { "three", "four" }, Shown());

            keyboard.IsPredictionScrollingEnabled = false;
            Activate(keyboard, "next");
            Assert.Equal(new[] { "three", "four" }, Shown());

            keyboard.SetPredictions(new[] { "six" });
            Assert.Equal(new[] { "six", null }, Shown());
            Assert.Equal(new[] { "six" }, keyboard.GetPredictions());
        }

        /// <summary>
        /// 'a' gets its style from its TextKey element. 'lock' has no style and 'numbers' names an
        /// unknown one, so both fall back to the default pack. Base font size and spacing reach
        /// every key, and null spacing throws. After the provider is swapped, UpdateKeyStyles
        /// restyles every key from the new default pack.
        /// </summary>
        [Fact]
        public void KeysTakeTheStylePackOfTheirElementOrKey()
        {
            var provider = new DefaultKeyStyleProvider();
            var keyboard = Load();
            Assert.Equal(Colors.Fiord, Key(keyboard, "a").CurrentStyle.BackgroundColor);
            Assert.Equal(Colors.Fiord, Key(keyboard, "shift").CurrentStyle.BackgroundColor);      // element style
            Assert.Equal(Colors.AliceBlue, Key(keyboard, "lock").CurrentStyle.BackgroundColor);   // no style: the default
            Assert.Null(provider.GetStylePack("unknown"));
            keyboard.Navigate("numbers");
            Assert.Equal(Colors.AliceBlue, Key(keyboard, "1").CurrentStyle.BackgroundColor);      // unknown style: the default

            keyboard.SetBaseFontSize(20);
            keyboard.SetBaseKeySpacing(new KeySpacing(4, 6));
            Assert.All(keyboard.Keys, key => Assert.Equal((20.0, 4.0, 6.0), (key.BaseFontSize.Value, key.BaseSpacing.Horizontal, key.BaseSpacing.Vertical)));
            Assert.Throws<ArgumentNullException>(() => keyboard.SetBaseKeySpacing(null));

            var plain = new KeyStyle("plain", null, null, null, null, null, null);
            keyboard.KeyStyleProvider = new Styles(new KeyStylePack<IKeyStyle>(plain, new Dictionary<IStyleSelector, IKeyStyle>()));
            keyboard.UpdateKeyStyles();
            Assert.All(keyboard.Keys, key => Assert.Same(plain, key.CurrentStyle));
        }

        /// <summary>
        /// MouseOver alone matches no selector, so the key keeps the plain style. Pressed with
        /// MouseOver matches two selectors, and the one naming both triggers wins. The string
        /// "mouseover" turns off the same trigger as StyleTriggers.MouseOver. Here the first
        /// KeyStyle constructor argument is what StyleChanged records as BackgroundColor.
        /// Activating shift toggles it, which selects 'toggled'.
        /// </summary>
        [Fact]
        public void TheStyleWithTheMostActiveTriggersWins()
        {
            var plain = new KeyStyle("plain", null, null, null, null, null, null);
            var pressed = new KeyStyle("pressed", null, null, null, null, null, null);
            var toggled = new KeyStyle("toggled", null, null, null, null, null, null);
            var pressedOver = new KeyStyle("pressed over", null, null, null, null, null, null);
            var keyboard = Load(styles: new Styles(new KeyStylePack<IKeyStyle>(plain, new Dictionary<IStyleSelector, IKeyStyle>
            {
                { new StyleSelector(StyleTriggers.Pressed), pressed },
                { new StyleSelector(StyleTriggers.Toggled), toggled },
                { new StyleSelector(StyleTriggers.MouseOver, StyleTriggers.Pressed), pressedOver },
            })));
            var shift = Key(keyboard, "shift");
            var changes = new List<string>();
            shift.StyleChanged += (s, e) => changes.Add(e.NewValue.BackgroundColor);

            shift.SetTriggerState(StyleTriggers.MouseOver, true);
            Assert.Same(plain, shift.CurrentStyle);
            shift.PressedCommand.Execute(null);
            Assert.Same(pressedOver, shift.CurrentStyle);
            shift.SetTriggerState("mouseover", false);
            Assert.Same(pressed, shift.CurrentStyle);
            shift.ReleasedCommand.Execute(null);
            Assert.Same(plain, shift.CurrentStyle);
            shift.ActivatedCommand.Execute(null);
            Assert.Same(toggled, shift.CurrentStyle);
            Assert.Equal(new[] { "pressed over", "pressed", "plain", "toggled" }, changes);
        }

        /// <summary>
        /// Each row swaps one fragment of the layout for a malformed one, and loading must then
        /// throw XmlException.
        /// </summary>
        [Theory]
        [InlineData("<CommandKey Id='numbers'", "<CommandKey Id='A' Command='Function.Lock' /><CommandKey Id='numbers'")]   // one id, two kinds
        [InlineData("<TextKey Id='A' Label='A' Text='A' />", "<TextKey Id='A' Label='A' />")]                    // no Text
        [InlineData("<TextKeyRef KeyRef='a' Row='1' Column='0' RowSpan='2' />", "<TextKeyRef KeyRef='a' Row='one' Column='0' />")]
        [InlineData("<KeyRef Ref='shift' Order='1' />", "<KeyRef Ref='a' Order='1' />")]                       // duplicate group reference
        [InlineData("<KeyRef Ref='shift' Order='1' />", "<KeyRef Ref='1' Order='1' />")]                       // a key not in the view
        public void BadLayoutsAreRejected(string part, string replacement)
        {
            // Checks that the fragment still occurs in Layout, so that a stale pattern cannot
            // leave the layout valid.
            Assert.Contains(part, Layout);
            Assert.Throws<XmlException>(() => Load(Layout.Replace(part, replacement)));
        }

        /// <summary>
        /// Gives a fixed default pack and null for every style id, so every key falls back to the
        /// default pack.
        /// </summary>
        private class Styles : IKeyStyleProvider<IKeyStyle>
        {
            public Styles(IKeyStylePack<IKeyStyle> pack)
            {
                DefaultStylePack = pack;
            }

            public IKeyStylePack<IKeyStyle> DefaultStylePack { get; }

            public IKeyStylePack<IKeyStyle> GetStylePack(string styleId) => null;
        }
    }
}
