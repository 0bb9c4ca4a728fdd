/*
 * Exercises the validation base through a small view model with one required Name: the error text
 * and overall validity follow the attribute, setting a value notifies bindings, and an empty
 * property name is rejected.
 */
namespace AdEnoughTray.Tests
{
    using Common;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using Xunit;

    public class ValidationViewModelBaseTests
    {
        private class NameViewModel : ValidationViewModelBase
        {
            /// <summary>
            /// This message is the exact text the first test expects back from the indexer.
            /// </summary>
            [Required(ErrorMessage = "Name is required")]
            public string Name
            {
                get { return GetValue(() => Name); }
                set { SetValue(() => Name, value); }
            }

            public bool IsValid()
            {
                return IsViewModelValidated();
            }

            public void SetUnnamed()
            {
                // Passes an empty string as the property name, which the expression form used by
                // Name cannot do, so the empty-name check can be tested.
                SetValue(string.Empty, "value");
            }
        }

        [Fact]
        public void ErrorFollowsTheAttributeForAFieldNeverSetAndAGoodValue()
        {
            var viewModel = new NameViewModel();
            IDataErrorInfo errors = viewModel;

            // Name was never set, yet the indexer already reports the Required error and the view
            // model counts as invalid.
            Assert.Equal("Name is required", errors["Name"]);
            Assert.False(viewModel.IsValid());

            viewModel.Name = "admin";
            Assert.Equal(string.Empty, errors["Name"]);
            Assert.True(viewModel.IsValid());
        }

        [Fact]
        public void SetValueRaisesPropertyChanged()
        {
            var viewModel = new NameViewModel();
            var changed = new List<string>();
            viewModel.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

            viewModel.Name = "admin";

            Assert.Equal(new[] { "Name" }, changed);
        }

        [Fact]
        public void EmptyPropertyNameThrows()
        {
            var viewModel = new NameViewModel();

            Assert.Throws<ArgumentException>(() => viewModel.SetUnnamed());
            Assert.Throws<ArgumentException>(() => ((IDataErrorInfo)viewModel)[string.Empty]);
        }
    }
}
