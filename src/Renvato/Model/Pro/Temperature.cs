using System;

namespace Renvato.Model.Pro
{
    public class Temperature
    {
        public int Id { get; set; }

        public DateTime Date { get; set; }

        public int Load { get; set; }

        public int Temp { get; set; }

        public string Note { get; set; }
    }
}
