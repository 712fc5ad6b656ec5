/*
 * Tags for value types, stored as 16-bit shorts and running from Bool (0) to Decimal (7).
 */
using System;

namespace CloudOnce.Internal {
    public enum DataType : short {
        Bool,
        Double,
        Float,
        Int,
        String,
        UInt,
        Long,
        Decimal
    }
}
