/*
 * RecordMetadata holds a title and a numeric timestamp behind plain get/set properties with no
 * validation.
 */
using System.Runtime.CompilerServices;

namespace RecordModels
{
    class RecordMetadata
    {
        private string title;
        /// <summary>
        /// Until the properties are set, Title is null and Timestamp is zero, since no constructor
        /// assigns either field.
        /// </summary>
        private long timestamp;

        public string Title
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return title;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                title = value;
            }
        }

        public long Timestamp
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return timestamp;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                timestamp = value;
            }
        }
    }
}
