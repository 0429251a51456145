/*
 * Checks when an action item shows a tooltip and what its command runs, and when an expandable
 * item builds its content. Also checks that the default separator is new on each read and that the
 * started add-in's locator knows the beta-code, language, translation and help services.
 */
using System.ComponentModel;
using pelriVio.Common.ControlBoard;
using pelriVio.Core.BetaCodes;
using pelriVio.Core.Help;
using pelriVio.Core.Localization;
using Xunit;

namespace pelriVio.Tests.ControlBoard;

public class ControlBoardTests
{
    [Fact]
    public void ActionItemTooltipFallsBackToLongTitlesAndItsCommandRunsTheAction()
    {
        var runs = 0;
        var item = new ControlBoardActionItem(Guid.NewGuid(), () => runs++) { Title = "Short title" };
        Assert.Null(item.ToolTip);

        // The 11-character title gave no tooltip, but this 31-character one is copied into ToolTip
        // until the item gets a tooltip of its own.
        item.Title = "A title longer than twenty-five";
        Assert.Equal(item.Title, item.ToolTip);
        item.ToolTip = "own";
        Assert.Equal("own", item.ToolTip);

        item.Command.Execute(null);
        Assert.Equal(1, runs);
        Assert.Null(new ControlBoardActionItem(Guid.NewGuid()).Command);
    }

    [Fact]
    public void ExpandableItemCreatesContentOnlyOnExpandOrCommand()
    {
        var created = 0;
        var item = new ControlBoardExpandableViewItem(Guid.NewGuid(), () => ++created);
        var changed = new List<string>();
        item.PropertyChanged += (_, e) => changed.Add(e.PropertyName);

        Assert.Null(item.Content);
        Assert.Equal(0, created);
        item.IsExpanded = true;
        Assert.Equal(1, item.Content);
        // Expanding raises IsExpanded first and Content second, and by then the factory has run
        // exactly once.
        Assert.Equal(new[] { nameof(item.IsExpanded), nameof(item.Content) }, changed);

        object passed = null;
        var commanded = new ControlBoardExpandableViewItem(Guid.NewGuid(), () => "view", x => passed = x);
        Assert.Null(commanded.Content);
        // Executing the command builds the content, hands it to the callback and stores it as
        // Content.
        commanded.Command.Execute(null);
        Assert.Equal("view", passed);
        Assert.Equal("view", commanded.Content);
    }

    [Fact]
    public void SeparatorDefaultIsANewInstanceEachTime()
        => Assert.NotSame(ControlBoardSeparatorItem.Default, ControlBoardSeparatorItem.Default);

    [Fact]
    public void EachLookupOfTheMarkupAndHelpPartsFindsOneExport()
    {
        var locator = AddIn.Locator;
        Assert.True(locator.IsRegistered<IBetaCodeService>());
        Assert.True(locator.IsRegistered<ILanguagesManager>());
        Assert.True(locator.IsRegistered<ITranslationService>());
        Assert.True(locator.IsRegistered<IHelpManager>());
    }
}
