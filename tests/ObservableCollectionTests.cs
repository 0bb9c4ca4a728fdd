/*
 * Pins down how the common ObservableCollection reports bulk changes: adding into an empty
 * collection or replacing raises one Reset, adding into a filled one raises one Add per item, and
 * removing raises one Remove per item unless the removal empties it, which raises one Reset.
 */
namespace AdEnoughTray.Tests
{
    using Common;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using Xunit;

    public class ObservableCollectionTests
    {
        /// <summary>
        /// Subscribes before the call under test and records only each event's action, in the order
        /// raised.
        /// </summary>
        private static List<NotifyCollectionChangedAction> Watch(ObservableCollection<int> collection)
        {
            var actions = new List<NotifyCollectionChangedAction>();
            collection.CollectionChanged += (sender, e) => actions.Add(e.Action);
            return actions;
        }

        [Fact]
        public void AddRangeIntoEmptyKeepsOrderWithOneReset()
        {
            var collection = new ObservableCollection<int>();
            var actions = Watch(collection);

            collection.AddRange(new[] { 1, 2, 3 });

            Assert.Equal(new[] { 1, 2, 3 }, collection);
            Assert.Equal(new[] { NotifyCollectionChangedAction.Reset }, actions);
        }

        [Fact]
        public void AddRangeIntoFilledRaisesOneAddEach()
        {
            // One item already present sends the add down the per-item path: two new items give
            // two Add events.
            var collection = new ObservableCollection<int>(new[] { 1 });
            var actions = Watch(collection);

            collection.AddRange(new[] { 2, 3 });

            Assert.Equal(new[] { 1, 2, 3 }, collection);
            Assert.Equal(new[] { NotifyCollectionChangedAction.Add, NotifyCollectionChangedAction.Add }, actions);
        }

        [Fact]
        public void AddRangeAtIndexInsertsThere()
        {
            var collection = new ObservableCollection<int>(new[] { 1, 4 });

            // Index 1 places the new items before 4: [1, 4] becomes [1, 2, 3, 4].
            collection.AddRange(new[] { 2, 3 }, 1);

            Assert.Equal(new[] { 1, 2, 3, 4 }, collection);
        }

        [Fact]
        public void RemoveRangeRaisesOneRemoveEachOrOneResetForAll()
        {
            var collection = new ObservableCollection<int>(new[] { 1, 2, 3 });
            var actions = Watch(collection);

            collection.RemoveRange(new[] { 1, 3 });
            Assert.Equal(new[] { 2 }, collection);
            Assert.Equal(new[] { NotifyCollectionChangedAction.Remove, NotifyCollectionChangedAction.Remove }, actions);

            // Cleared so the second step is judged on its own events; removing the last remaining
            // item gives a Reset instead of a Remove.
            actions.Clear();
            collection.RemoveRange(new[] { 2 });
            Assert.Empty(collection);
            Assert.Equal(new[] { NotifyCollectionChangedAction.Reset }, actions);
        }

        [Fact]
        public void ReplaceLeavesOnlyTheNewItemsWithOneReset()
        {
            var collection = new ObservableCollection<int>(new[] { 1, 2 });
            var actions = Watch(collection);

            collection.ReplaceRange(new[] { 3, 4 });
            Assert.Equal(new[] { 3, 4 }, collection);

            // A single-item Replace behaves like ReplaceRange with one element, leaving only 5 and
            // raising a second Reset.
            collection.Replace(5);
            Assert.Equal(new[] { 5 }, collection);
            Assert.Equal(new[] { NotifyCollectionChangedAction.Reset, NotifyCollectionChangedAction.Reset }, actions);
        }
    }
}
