/*
 * Serializable transfer shape with the same five property names and types as codAccKindName, so
 * values map field for field.
 */
using System;

namespace codAccKindNameT.Domain.DTOs
{
    [Serializable]
    public class codAccKindNameDTO
    {
        public string accKind { get; set; }
        public string accKindName { get; set; }
        public DateTime? ackCreateDate { get; set; }
        public string ackStopFlag { get; set; }
        public DateTime? ackStopDate { get; set; }
    }
}
