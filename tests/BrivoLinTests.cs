/*
 * Exercises the view-model base, the text input field and the message bus with xUnit facts. PumpVM
 * mixes properties stored through PropertyValue/SetPropertyValue with plain auto-properties, so
 * the facts show that the data-annotation checks apply to both kinds. The messenger fact uses the
 * shared Messenger.Default and removes everything it registers before it ends. Later assertions in
 * that fact depend on what is still registered at each step, so the order of its calls matters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using BrivoLin.Message;
using BrivoLin.ViewModels;
using BrivoLin.ViewModels.Utils;
using Xunit;

namespace BelviLix.Tests
{
    /// <summary>
    /// The parts of the UI library that name no WPF type: view-model bases, validation, state and
    /// the message bus.
    /// </summary>
    public class BrivoLinTests
    {
        public class PumpVM : VMBase
        {
            [RestorableProperty(true)]
            public PumpVM Spare { get; set; }

            [Required(ErrorMessage = "Name is required")]
            [RestorableProperty]
            public string Name
            {
                get { return PropertyValue(() => Name); }
                set { SetPropertyValue(() => Name, value); }
            }

            [Range(1, 10, ErrorMessage = "Speed 1 to 10")]
            [RestorableProperty]
            public int Speed
            {
                get { return PropertyValue(() => Speed); }
                set { SetPropertyValue(() => Speed, value); }
            }

            [StringLength(4, ErrorMessage = "Code up to 4")]
            public string Code { get; set; }

            public bool IsValid() => ValidateProperties();
        }

        [Fact]
        public void ViewModelNotifiesValidatesAndRestoresItsState()
        {
            // Speed is set before PropertyChanged is subscribed, so only the later Name assignment
            // appears in the changed list.
            var vm = new PumpVM { Speed = 4 };
            var changed = new List<string>();
            vm.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            var errors = (IDataErrorInfo)vm;

            // Name is still null, so the Required message comes back through the IDataErrorInfo
            // indexer and ValidateProperties returns false.
            Assert.Equal("Name is required", errors["Name"]);
            Assert.False(vm.IsValid());
            vm.Name = "P1";
            Assert.Equal(new[] { "Name" }, changed);
            // A property without an error yields an empty string, not null.
            Assert.Equal(string.Empty, errors["Name"]);
            Assert.True(vm.IsValid());
            vm.Speed = 11;
            Assert.Equal("Speed 1 to 10", errors["Speed"]);
            Assert.False(vm.IsValid());
            // Code is an auto-property without RestorableProperty, yet StringLength still applies
            // to it: five characters exceed the limit of 4.
            Assert.Equal(string.Empty, errors["Code"]);
            vm.Code = "ABCDE";
            Assert.Equal("Code up to 4", errors["Code"]);

            // The snapshot is taken while Name is P1 and Speed is 11. ApplyTo returns true and
            // writes both values back, so even a value that fails its Range check is restored.
            var state = new VMState(vm);
            vm.Name = "P2";
            vm.Speed = 2;
            Assert.True(state.ApplyTo(vm));
            Assert.Equal("P1", vm.Name);
            Assert.Equal(11, vm.Speed);
        }

        [Fact]
        public void InputFieldKeepsItsLastGoodValueAndReportsFormatAndRangeErrors()
        {
            // The field parses text into a double bounded by 0 and 10; the first argument is the
            // message used when parsing fails.
            var field = InputFieldVM<double>.CreateForDouble("Not a number", 0, 10);
            int events = 0;
            field.ValueChanged += (s, e) => events++;
            var errors = (IDataErrorInfo)field;

            // The text "2,5" is read as 2.5 here.
            field.ValueString = "2,5";
            Assert.Equal(2.5, field.Value);
            Assert.True(field.IsValueValid);

            // Text that cannot be parsed leaves Value at its last parsed number and reports the
            // format message.
            field.ValueString = "abc";
            Assert.Equal(2.5, field.Value);
            Assert.False(field.IsValueValid);
            Assert.Equal("Not a number", errors["ValueString"]);

            // Text that is out of range still updates Value to 12 but marks it invalid with a
            // message built from the bounds. PreviousValue holds 2.5, and ValueChanged fired once
            // for each of the three assignments.
            field.ValueString = "12";
            Assert.Equal(12, field.Value);
            Assert.False(field.IsValueValid);
            Assert.Equal("0 ... 10", errors["ValueString"]);
            Assert.Equal(2.5, field.PreviousValue);
            Assert.Equal(3, events);

            // A disabled field counts as valid whatever its text.
            field.IsEnabled = false;
            Assert.True(field.IsValueValid);
        }

        public class SaveMessage : GenericMessage<string>
        {
            public SaveMessage(object sender, string content) : base(sender, content) { }
        }

        public class SaveObserver : BrivoLin.Message.IObserver<SaveMessage>
        {
            public List<string> Received { get; } = new List<string>();

            /// <summary>
            /// Collects the content of each SaveMessage it is handed.
            /// </summary>
            public void HandleMessage(SaveMessage msg) => Received.Add(msg.Content);
        }

        public class LengthProvider : IProvider<int, string>
        {
            public int Factor { get; set; } = 1;

            /// <summary>
            /// Answers a string with its length times Factor: "abc" with Factor 2 gives 6.
            /// </summary>
            public int Provide(string o) => o.Length * Factor;
        }

        [Fact]
        public void MessengerDeliversToObserversAndAnswersThroughProviders()
        {
            // Messenger.Default is shared by every user, so each registration made here is removed
            // again before the fact ends.
            var bus = Messenger.Default;
            var observer = new SaveObserver();
            var handled = new List<string>();
            bus.Register(observer);
            bus.Register<SaveMessage>(this, m => handled.Add(m.Content));

            // Only SaveMessage handlers see this message; the GenericMessage<int> reaches neither
            // list, so both hold just "drawing".
            bus.Send(new SaveMessage(this, "drawing"));
            bus.Send(new GenericMessage<int>(this, 5));
            Assert.Equal(new[] { "drawing" }, observer.Received);
            Assert.Equal(new[] { "drawing" }, handled);

            // The delegate registered under this stays, so only handled receives "again".
            bus.UnRegister(observer);
            bus.Send(new SaveMessage(this, "again"));
            Assert.Equal(new[] { "drawing" }, observer.Received);
            Assert.Equal(new[] { "drawing", "again" }, handled);
            bus.UnRegister(this);

            // With no provider registered for string to int, the request fails.
            Assert.False(bus.TryRequest("abc", out int none));
            var provider = new LengthProvider();
            bus.Register(provider);
            // A second provider for the same type pair throws unless the replace flag is true. The
            // replacement with Factor 2 answers "abc" as 3 × 2 = 6.
            Assert.Throws<InvalidOperationException>(() => bus.Register(new LengthProvider()));
            bus.Register(new LengthProvider { Factor = 2 }, true);
            Assert.True(bus.TryRequest("abc", out int length));
            Assert.Equal(6, length);
            // A request for another result type finds no provider.
            Assert.False(bus.TryRequest<string, string>("abc", out _));
            // Unregistering with a fresh instance is enough to remove the registered provider, as
            // the failing request after it shows.
            bus.UnRegister(new LengthProvider());
            Assert.False(bus.TryRequest("abc", out length));
        }
    }
}
