using System;

namespace Renvato.Model.Pro
{
    public class Battery
    {
        public int Id { get; set; }

        public DateTime Date { get; set; }

        public int FullChargeCapacity { get; set; }

        public int DesignCapacity { get; set; }
    }
}
