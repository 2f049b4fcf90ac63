using System;
using System.Collections;
using System.Text;

namespace DeviceConnections
{
    // One block of a day's schedule; only the time of day of StartTime and EndTime is used.
    public class DayScheduleBlock
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }

        // Sunday to Saturday, three blocks a day, each as the panel encodes it: start HHmm * 10000 + end HHmm, 0 when missing.
        public string GetTZStringZKInBio(Hashtable weekTimeZone)
        {
            StringBuilder timeZone = new StringBuilder();

            for (int day = 0; day < 7; day++)
            {
                ArrayList blocks = weekTimeZone[(DayOfWeek)day] as ArrayList;

                for (int index = 0; index < 3; index++)
                {
                    int value = 0;

                    if (blocks != null && index < blocks.Count)
                    {
                        DayScheduleBlock block = (DayScheduleBlock)blocks[index];
                        value = (block.StartTime.Hour * 100 + block.StartTime.Minute) * 10000 + block.EndTime.Hour * 100 + block.EndTime.Minute;
                    }

                    timeZone.Append(((DayOfWeek)day).ToString().Substring(0, 3) + "Time" + (index + 1) + "=" + value + "\t");
                }
            }

            return timeZone.ToString();
        }
    }
}
