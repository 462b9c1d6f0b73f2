/*
 * Checks that EventToCommandBehavior, added to an Entry, runs the command bound from the entry's
 * BindingContext when the named event fires, and passes that event's arguments. It also checks
 * that removing the behavior stops the calls, and that an event name the Entry lacks throws
 * ArgumentException when the behavior is added.
 */
using CommunityToolkit.Mvvm.Input;
using EvvoVan.Behaviors;

namespace EvvoVan.Tests.App;

public class EventToCommandBehaviorTests
{
    [Fact]
    public void NamedEventRunsTheBoundCommandWithItsArguments()
    {
        object recibido = null;
        var vm = new { ValidateCommand = new RelayCommand<object>(p => recibido = p) };
        var entry = new Entry { BindingContext = vm };
        var behavior = new EventToCommandBehavior { EventName = nameof(Entry.TextChanged) };
        behavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("ValidateCommand"));
        entry.Behaviors.Add(behavior);

        entry.Text = "1234";

        var args = Assert.IsType<TextChangedEventArgs>(recibido);
        Assert.Equal("1234", args.NewTextValue);

        entry.Behaviors.Remove(behavior);
        // Clearing the captured value first means the Null check below can only pass if the change
        // made after removal never reached the command.
        recibido = null;
        entry.Text = "5";
        Assert.Null(recibido);
    }

    [Fact]
    public void UnknownEventNameIsRejectedOnAttach()
    {
        var behavior = new EventToCommandBehavior { EventName = "NoExiste" };

        Assert.Throws<ArgumentException>(() => new Entry().Behaviors.Add(behavior));
    }
}
