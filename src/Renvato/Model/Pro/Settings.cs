namespace Renvato.Model.Pro
{
    public class Settings
    {
        public bool EnableTemp { get; set; }

        public bool EnableBattery { get; set; }

        public bool EnableSchedule { get; set; }

        public int ScheduleInterval { get; set; }
    }
}
