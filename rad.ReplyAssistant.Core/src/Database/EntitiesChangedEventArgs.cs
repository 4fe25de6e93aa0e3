/*
 * Carries a batch of EntityChange records to event handlers; the constructor copies the sequence
 * into a list, so later changes to the source never alter Changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace rad.ReplyAssistant.Core.Database
{
    public class EntitiesChangedEventArgs : EventArgs
    {
        private readonly List<EntityChange> _changes;

        public EntitiesChangedEventArgs(IEnumerable<EntityChange> changes)
        {
            _changes = changes.ToList();
        }

        public IEnumerable<EntityChange> Changes
        {
            get { return _changes; }
        }
    }
}
