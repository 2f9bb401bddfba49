/*
 * Wraps a sound file with its selection flag and a modification date truncated to the day.
 */
using System;

using Java.IO;

namespace BelteLor.Classes
{
    public class SoundItem
    { 
        public SoundItem()
        {
        }

        public SoundItem(File file, bool isSelected)
        {
            this.File = file;
            this.IsSelected = isSelected;

            var calendar = Java.Util.Calendar.Instance;
            // A missing file reports 0 as its last-modified time, which gives the epoch date.
            calendar.TimeInMillis = file.LastModified();

            // Uses the default calendar. Java months start at zero, hence the +1.
            DateModified = new DateTime(calendar.Get(Java.Util.CalendarField.Year),
                                        calendar.Get(Java.Util.CalendarField.Month) + 1,
                                        calendar.Get(Java.Util.CalendarField.DayOfMonth));
        }

        public File File { get; set; }

        public bool IsSelected { get; set; }

        public DateTime DateModified { get; set; }
    }
}
