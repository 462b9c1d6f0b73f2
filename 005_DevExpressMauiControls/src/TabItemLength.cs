/*
 * Two immutable length records for tab layout pair a non-negative value with a unit type: three
 * kinds for items and two for headers. The constructors and the implicit double conversions throw
 * ArgumentException on negative or NaN values. Because of that, Value -1 arises only from the
 * private constructor behind Default, which IsDefault tests.
 */
using System;

namespace DevExpress.Maui.Controls {
    using System.ComponentModel;
    using DevExpress.Maui.Controls.Internal;

    [TypeConverter(typeof(TabItemLengthConverter))]
    public record TabItemLength {
        /// <summary>
        /// This is a single shared instance, and its Value of -1 cannot be produced through the
        /// public constructor. Auto and Star below instead build a new instance on each access,
        /// though record equality still makes those results equal.
        /// </summary>
        public static TabItemLength Default { get; } = new TabItemLength();
        public static TabItemLength Auto => new TabItemLength(1, TabItemLengthUnitType.Auto);
        public static TabItemLength Star => new TabItemLength(1, TabItemLengthUnitType.Star);

        TabItemLength() {
            UnitType = TabItemLengthUnitType.Absolute;
            Value = -1;
        }

        public TabItemLength(double value, TabItemLengthUnitType type = TabItemLengthUnitType.Absolute) {
            // Negative and NaN values are rejected. The type check accepts only underlying values
            // 0 to 2, so a cast such as (TabItemLengthUnitType)5 also throws.
            if(value < 0 || double.IsNaN(value))
                throw new ArgumentException("value is less than 0 or is not a number", nameof(value));
            if((int)type < 0 || (int)type > 2)
                throw new ArgumentException("type is not a valid TabItemLengthUnitType", nameof(type));
            Value = value;
            UnitType = type;
        }

        /// <summary>
        /// A plain number stands for an absolute length, so 40 becomes Value 40 with unit Absolute.
        /// A negative number throws from the constructor.
        /// </summary>
        public static implicit operator TabItemLength(double absoluteValue) {
            return new TabItemLength(absoluteValue, TabItemLengthUnitType.Absolute);
        }

        public override string ToString() { 
            // The output is the value, a dot and the unit name, so new TabItemLength(2.5,
            // TabItemLengthUnitType.Star) gives "2.5.Star".
            return $"{Value}.{UnitType}"; 
        }

        public double Value { get; init; }
        public TabItemLengthUnitType UnitType { get; init; } 
        public bool IsDefault => Value == -1;
        public bool IsAbsolute => UnitType == TabItemLengthUnitType.Absolute;
        public bool IsAuto => UnitType == TabItemLengthUnitType.Auto;
        public bool IsStar => UnitType == TabItemLengthUnitType.Star;
    }

    [TypeConverter(typeof(TabHeaderLengthConverter))]
    public record TabHeaderLength
    {
        public static TabHeaderLength Auto => new TabHeaderLength(1, TabHeaderUnitType.Auto);

        public TabHeaderLength(double value, TabHeaderUnitType type = TabHeaderUnitType.Absolute) {
            if(value < 0 || double.IsNaN(value))
                throw new ArgumentException("value is less than 0 or is not a number", nameof(value));
            // Only underlying values 0 and 1 pass, matching the two unit checks IsAbsolute and
            // IsAuto.
            if((int)type < 0 || (int)type > 1)
                throw new ArgumentException("type is not a valid TabHeaderUnitType", nameof(type));
            Value = value;
            TabHeaderUnitType = type;
        }

        public static implicit operator TabHeaderLength(double absoluteValue) {
            return new TabHeaderLength(absoluteValue, TabHeaderUnitType.Absolute);
        }

        public override string ToString()
        {
            return $"{Value}.{TabHeaderUnitType}";
        }

        public double Value { get; init; }
        public TabHeaderUnitType TabHeaderUnitType { get; init; }

        public bool IsAbsolute => TabHeaderUnitType == TabHeaderUnitType.Absolute;
        public bool IsAuto => TabHeaderUnitType == TabHeaderUnitType.Auto;
    }

}
