namespace NinjaCrash.Time
{
    using System;
    using NinjaCrash.Collections;

    /// <summary>
    /// Defines a collection of polled callbacks that receive time from a game.
    /// </summary>
    /// <remarks>
    /// Time is distributed to the events by calling <see cref="AddTime(float)"/>.
    /// </remarks>
    public sealed class Timeline
    {
        /// <summary>
        /// Initializes an instance of <see cref="Timeline"/>.
        /// </summary>
        public Timeline()
        {
            // The three arrays are parallel and share one length. The initial length must be
            // non-zero, because growth multiplies _count and 0 would stay 0.
            _timesRemaining = new float[InitialEventCapacity];
            _callbacks = new Action[InitialEventCapacity];
            _repeatTimes = new float[InitialEventCapacity];
            _count = 0;
        }

        /// <summary>
        /// Removes all events from the timeline.
        /// </summary>
        public void Clear()
        {
            // Only the delegates are released. Stale times are overwritten by later inserts.
            for (int i = 0; i < _count; ++i)
            {
                _callbacks[i] = null;
            }

            _count = 0;
        }

        /// <summary>
        /// Adds a callback that will be invoked when the specified <paramref
        /// name="timeToCall"/> has elapsed.
        /// </summary>
        /// <remarks>
        /// Events added to a timeline will be invoked on the same thread that
        /// calls <see cref="AddTime(float)"/>.
        /// </remarks>
        public void AddEvent(Action callback, float timeToCall)
        {
            AddEvent(callback, timeToCall, false);
        }

        /// <summary>
        /// Adds a callback that will be invoked when the specified <paramref
        /// name="timeToCall"/> has elapsed.
        /// </summary>
        /// <remarks>
        /// Events added to a timeline will be invoked on the same thread that
        /// calls <see cref="AddTime(float)"/>. If <paramref name="repeat"/> is
        /// <see langword="true"/>, this event will be called every <paramref
        /// name="timeToCall"/> seconds until <see cref="CancelEvent"/> is called.
        /// </remarks>
        public void AddEvent(Action callback, float timeToCall, bool repeat)
        {
            int newLength;

            // Allocate memory if necessary.
            if (_count == _timesRemaining.Length)
            {
                // Doubles all three arrays together, e.g. 4 to 8, so they keep the same length.
                newLength = _count * EventCapacityMultiplier;
                Array.Resize(ref _timesRemaining, newLength);
                Array.Resize(ref _callbacks, newLength);
                Array.Resize(ref _repeatTimes, newLength);
            }

            // With the inverted comparer, _timesRemaining stays in descending order. The soonest
            // event is therefore last, and AddTime can pop it without shifting.
            int index = SortedArrays.LowerBound(
                _timesRemaining,
                0,
                _count,
                timeToCall,
                LatestFirstTimeComparer);

            // Shift items hence the events are sorted with the latest ones first.
            Arrays.Insert(_timesRemaining, _count, index, timeToCall);
            // Each array is shifted with the same old _count, which is incremented only after all
            // three inserts.
            Arrays.Insert(_callbacks, _count, index, callback);

            // Insert the new events.
            float initialRepeatTime = repeat ? timeToCall : 0;

            // A repeat time of 0 marks a one-shot event. A repeating event with timeToCall <= 0
            // also runs only once, because AddTime reschedules only positive repeat times.
            Arrays.Insert(_repeatTimes, _count, index, initialRepeatTime);

            ++_count;
        }

        /// <summary>
        /// Cancels an event with the specified delegate, returning a value
        /// indicating whether an event was removed.
        /// </summary>
        public bool CancelEvent(Action callback)
        {
            // Searching only the first _count slots skips unused entries. Delegates match by
            // target and method, and the first match is the one with the most time remaining.
            int index = Array.IndexOf(_callbacks, callback, 0, _count);

            // If callback exists...
            if (index != -1)
            {
                // Move everything down, starting with the item after 'callback'.
                Arrays.RemoveAt(_timesRemaining, _count, index);
                // All three arrays shift with the same old _count before it is decremented.
                Arrays.RemoveAt(_callbacks, _count, index);
                Arrays.RemoveAt(_repeatTimes, _count, index);

                --_count;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Cancels all events with the specified delegate.
        /// </summary>
        public void CancelAll(Action callback)
        {
            // Each pass rescans from the start. The loop ends when no match is left.
            do
            {
            } while (CancelEvent(callback));
        }

        /// <summary>
        /// Distributes a relative amount of time to all events.
        /// </summary>
        public void AddTime(float elapsedSeconds)
        {
            // This loop subtracts time from all events
            for (int i = 0; i < _count; ++i)
            {
                // Subtracting the same amount from every entry keeps the descending order intact.
                _timesRemaining[i] -= elapsedSeconds;
            }

            // This loop removes expired timeline events from the end
            // which has the earliest event
            int callbackIndex;
            // Runs from the end, where the soonest event is. A remaining time of exactly 0 counts
            // as expired.
            while ((callbackIndex = _count - 1) >= 0)
            {
                float time = _timesRemaining[callbackIndex];
                if (time > 0)
                {
                    break;
                }

                // Here, _callbacks[_count - 1] is the earliest event because
                // _callbacks is a sorted array in reverse order
                var callback = _callbacks[callbackIndex];
                // The entry is popped before the callback runs. Its time and repeat slots are not
                // cleared and are still read below.
                _callbacks[callbackIndex] = null;
                --_count;

                float newRepeatTime = _repeatTimes[callbackIndex];
                if (newRepeatTime > 0)
                {
                    // Carries the overshoot, since time is <= 0, e.g. repeat 1.0 at -0.25 is
                    // rescheduled at 0.75. If the overshoot exceeds the repeat, e.g. repeat 0.5 at
                    // -1.2 gives -0.7, the event fires again in this same call.
                    float timeToCall = time + newRepeatTime;

                    int insertionIndex = SortedArrays.LowerBound(
                        _timesRemaining,
                        0,
                        _count,
                        timeToCall,
                        LatestFirstTimeComparer);

                    // Stuff the call back into the queue a little earlier.
                    Arrays.Insert(_timesRemaining, _count, insertionIndex, timeToCall);
                    // No growth check is needed, because the pop just freed a slot.
                    Arrays.Insert(_callbacks, _count, insertionIndex, callback);
                    Arrays.Insert(_repeatTimes, _count, insertionIndex, newRepeatTime);
                    ++_count;
                }

                // The callback runs after the arrays are consistent again, so it may add or cancel
                // events. The loop re-reads _count each pass. A repeating callback that cancels
                // itself removes the entry just rescheduled.
                callback();
            }
        }

        /// <summary>
        /// Inverts the default float order, so sorted arrays run from latest to earliest.
        /// </summary>
        private static readonly System.Collections.Generic.IComparer<float> LatestFirstTimeComparer
            = new Collections.ComparerInverter<float>(System.Collections.Generic.Comparer<float>.Default);

        private const int InitialEventCapacity = 4;
        private const int EventCapacityMultiplier = 2;

        // The elements of these arrays maintain a one-to-one correspondence.
        private float[] _timesRemaining;
        private Action[] _callbacks;
        private float[] _repeatTimes;
        // This is sometimes not equal to the length of the above arrays, if they
        // were resized larger to prevent reallocation when adding a new event.
        private int _count;
    }
}
