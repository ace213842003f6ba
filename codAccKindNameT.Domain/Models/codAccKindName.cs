/*
 * Plain serializable record of five settable properties; both dates are nullable, so an unset date
 * stays null rather than DateTime.MinValue.
 */
using System;

namespace codAccKindNameT.Domain
{
    [Serializable]
    public class codAccKindName
    {
        public string accKind { get; set; }
        public string accKindName { get; set; }
        public DateTime? ackCreateDate { get; set; }
        public string ackStopFlag { get; set; }
        public DateTime? ackStopDate { get; set; }
    }
}
