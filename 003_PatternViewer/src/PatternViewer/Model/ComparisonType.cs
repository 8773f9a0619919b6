/*
 * Names the two ways values can be compared: as strings or as numbers.
 */
using System;

namespace PatternViewer.Model
{
    public enum ComparisonType { String, Number };
}
