/*
 * Holds a fixed table of named Vector2 constants, each a whole-number (x, y) point with x from 0
 * to 27 and y from 0 to 16, declared as static readonly fields of the nested Maps class inside
 * DataLists. The fields are grouped under plain "region mapN" comments by their first argument,
 * and within a group the second argument rises. The digits in each name repeat the constructor
 * arguments, so _7x3_Grainwater holds (7, 3). Each point is declared under two names, the second
 * being the first with one more underscore appended, and both hold equal values. No initializer
 * reads another field, so every value is settled once the type initializer runs and is then shared
 * by all readers.
 */
using UnityEngine;

public static partial class DataLists
{
    public partial class Maps
    {
        
        //region map0
        public static readonly Vector2 _0x0_ = new Vector2(0, 0);
        /// <summary>
        /// _0x0_ holds (0, 0), which is also default(Vector2). A Vector2 that was never assigned
        /// therefore compares equal to this pair, so code that treats (0, 0) as "unset" cannot tell
        /// it apart from this entry. The twin on the next line is built from the same arguments and
        /// equals _0x0_ under both == and Equals.
        /// </summary>
        public static readonly Vector2 _0x0__ = new Vector2(0, 0);
        
        /// <summary>
        /// The integer arguments convert implicitly to float for the Vector2 constructor. A float
        /// holds every whole number up to 2^24 exactly, so (int)_0x1_.y gives back 1 with no
        /// rounding, and the same holds for every coordinate in this class.
        /// </summary>
        public static readonly Vector2 _0x1_ = new Vector2(0, 1);
        public static readonly Vector2 _0x1__ = new Vector2(0, 1);
        
        /// <summary>
        /// The field is static readonly and Vector2 is a struct. An assignment such as _0x2_.x = 3
        /// outside a static constructor does not compile, and a mutating call such as
        /// _0x2_.Normalize() runs on a hidden copy, so the stored (0, 2) stays as declared.
        /// </summary>
        public static readonly Vector2 _0x2_ = new Vector2(0, 2);
        public static readonly Vector2 _0x2__ = new Vector2(0, 2);
        
        /// <summary>
        /// Reading the field copies the Vector2 value. After var p = _0x3_; p.y += 1; the local p
        /// holds (0, 4) while _0x3_ still holds (0, 3), so callers can adjust what they read
        /// without touching the table.
        /// </summary>
        public static readonly Vector2 _0x3_ = new Vector2(0, 3);
        public static readonly Vector2 _0x3__ = new Vector2(0, 3);
        
        /// <summary>
        /// Names with nothing after the coordinate, such as _0x4_, carry no label, but their values
        /// follow the same rule as labelled ones: the first number in the name is x and the second
        /// is y.
        /// </summary>
        public static readonly Vector2 _0x4_ = new Vector2(0, 4);
        public static readonly Vector2 _0x4__ = new Vector2(0, 4);
        
        /// <summary>
        /// UnityEngine's == on Vector2 treats two vectors as equal when they lie within a tiny
        /// epsilon of each other. Distinct points here differ by at least 1 in one axis, so _0x5_
        /// == _0x6_ is false (their squared distance is 1), while _0x5_ == _0x5__ is true.
        /// </summary>
        public static readonly Vector2 _0x5_ = new Vector2(0, 5);
        public static readonly Vector2 _0x5__ = new Vector2(0, 5);
        
        /// <summary>
        /// Vector2 builds Equals and GetHashCode from x and y, so _0x6_ and _0x6__ act as the same
        /// dictionary key. Calling Add with both on one Dictionary&lt;Vector2, T&gt; throws
        /// ArgumentException on the second call, whereas indexer assignment just overwrites the
        /// first value.
        /// </summary>
        public static readonly Vector2 _0x6_ = new Vector2(0, 6);
        public static readonly Vector2 _0x6__ = new Vector2(0, 6);
        
        /// <summary>
        /// Within each region comment the second argument climbs as the entries go down. No (x, y)
        /// value appears under two different base names anywhere in the class, so new Vector2(0, 7)
        /// matches only _0x7_ and _0x7__.
        /// </summary>
        public static readonly Vector2 _0x7_ = new Vector2(0, 7);
        public static readonly Vector2 _0x7__ = new Vector2(0, 7);
        
        /// <summary>
        /// _0x8_Prowlers_Thicket holds (0, 8). The label exists only in the identifier and is not
        /// stored in the value, so nothing at run time can recover "Prowlers_Thicket" from the
        /// Vector2 alone.
        /// </summary>
        public static readonly Vector2 _0x8_Prowlers_Thicket = new Vector2(0, 8);
        /// <summary>
        /// The label Prowlers_Thicket also appears at (1, 7), (1, 8) and (2, 8), so the label by
        /// itself does not pick out a single point; only the full identifier with its digits does.
        /// </summary>
        public static readonly Vector2 _0x8_Prowlers_Thicket_ = new Vector2(0, 8);
        
        
        /// <summary>
        /// Harshwind_Shore covers the four points (0, 9), (0, 10), (1, 9) and (1, 10), which form a
        /// two-by-two square of neighbouring values.
        /// </summary>
        public static readonly Vector2 _0x9_Harshwind_Shore = new Vector2(0, 9);
        public static readonly Vector2 _0x9_Harshwind_Shore_ = new Vector2(0, 9);
        
        /// <summary>
        /// Subtracting neighbours gives unit steps: _0x10_Harshwind_Shore - _0x9_Harshwind_Shore is
        /// (0, 1), and _1x10_Harshwind_Shore - _0x10_Harshwind_Shore is (1, 0).
        /// </summary>
        public static readonly Vector2 _0x10_Harshwind_Shore = new Vector2(0, 10);
        public static readonly Vector2 _0x10_Harshwind_Shore_ = new Vector2(0, 10);
        
        /// <summary>
        /// Unlabelled and labelled entries sit side by side in the same ascending sequence. _0x11_
        /// follows _0x10_Harshwind_Shore with y one higher, and it keeps the same two-name pattern.
        /// </summary>
        public static readonly Vector2 _0x11_ = new Vector2(0, 11);
        public static readonly Vector2 _0x11__ = new Vector2(0, 11);
        
        public static readonly Vector2 _0x12_ = new Vector2(0, 12);
        public static readonly Vector2 _0x12__ = new Vector2(0, 12);
        
        /// <summary>
        /// Because the values are whole numbers, Vector2Int.RoundToInt(_0x13_) yields (0, 13)
        /// exactly; rounding cannot move any entry of this table to a neighbouring point.
        /// </summary>
        public static readonly Vector2 _0x13_ = new Vector2(0, 13);
        public static readonly Vector2 _0x13__ = new Vector2(0, 13);
        
        /// <summary>
        /// _0x14_Prototype_Map closes the x = 0 group. That group has one pair for each y from 0
        /// through 14 with no gaps, fifteen base names in all.
        /// </summary>
        public static readonly Vector2 _0x14_Prototype_Map = new Vector2(0, 14);
        public static readonly Vector2 _0x14_Prototype_Map_ = new Vector2(0, 14);
        
        
        //region map1
        public static readonly Vector2 _1x0_ = new Vector2(1, 0);
        /// <summary>
        /// The "region map1" comment above is an ordinary comment that the compiler ignores. The
        /// number in it matches the first constructor argument of each field below it, here 1, just
        /// as the first digits of each name do.
        /// </summary>
        public static readonly Vector2 _1x0__ = new Vector2(1, 0);
        
        public static readonly Vector2 _1x1_ = new Vector2(1, 1);
        public static readonly Vector2 _1x1__ = new Vector2(1, 1);
        
        public static readonly Vector2 _1x2_ = new Vector2(1, 2);
        /// <summary>
        /// _1x2_ holds (1, 2). Its distance to _0x2_ is 1, and Vector2.Distance(_1x2_, _0x0_) is
        /// the square root of 5, about 2.24, computed from the float coordinates.
        /// </summary>
        public static readonly Vector2 _1x2__ = new Vector2(1, 2);
        
        public static readonly Vector2 _1x3_ = new Vector2(1, 3);
        public static readonly Vector2 _1x3__ = new Vector2(1, 3);
        
        public static readonly Vector2 _1x4_ = new Vector2(1, 4);
        public static readonly Vector2 _1x4__ = new Vector2(1, 4);
        
        
        /// <summary>
        /// The x = 1 group, like x = 0, runs unbroken from y 0 to y 14. Code that steps y from 0 to
        /// 14 for x = 1 finds a matching field at every step.
        /// </summary>
        public static readonly Vector2 _1x5_ = new Vector2(1, 5);
        public static readonly Vector2 _1x5__ = new Vector2(1, 5);
        
        public static readonly Vector2 _1x6_ = new Vector2(1, 6);
        public static readonly Vector2 _1x6__ = new Vector2(1, 6);
        
        /// <summary>
        /// _1x7_Prowlers_Thicket and _1x8_Prowlers_Thicket sit at y 7 and 8, next to (0, 8). This
        /// group of points shares a label but does not form a rectangle.
        /// </summary>
        public static readonly Vector2 _1x7_Prowlers_Thicket = new Vector2(1, 7);
        public static readonly Vector2 _1x7_Prowlers_Thicket_ = new Vector2(1, 7);
        
        
        public static readonly Vector2 _1x8_Prowlers_Thicket = new Vector2(1, 8);
        public static readonly Vector2 _1x8_Prowlers_Thicket_ = new Vector2(1, 8);
        
        
        /// <summary>
        /// Vector2.Distance(_1x9_Harshwind_Shore, _0x10_Harshwind_Shore) is the square root of 2,
        /// about 1.41, since the two points differ by one in each axis.
        /// </summary>
        public static readonly Vector2 _1x9_Harshwind_Shore = new Vector2(1, 9);
        public static readonly Vector2 _1x9_Harshwind_Shore_ = new Vector2(1, 9);
        
        public static readonly Vector2 _1x10_Harshwind_Shore = new Vector2(1, 10);
        public static readonly Vector2 _1x10_Harshwind_Shore_ = new Vector2(1, 10);
        
        public static readonly Vector2 _1x11_ = new Vector2(1, 11);
        public static readonly Vector2 _1x11__ = new Vector2(1, 11);
        
        public static readonly Vector2 _1x12_ = new Vector2(1, 12);
        public static readonly Vector2 _1x12__ = new Vector2(1, 12);
        
        public static readonly Vector2 _1x13_ = new Vector2(1, 13);
        public static readonly Vector2 _1x13__ = new Vector2(1, 13);
        
        /// <summary>
        /// _1x14_ ends the x = 1 group at y 14. It has no label text, and its twin _1x14__ holds
        /// the same (1, 14).
        /// </summary>
        public static readonly Vector2 _1x14_ = new Vector2(1, 14);
        public static readonly Vector2 _1x14__ = new Vector2(1, 14);
        
        
        
        //region map2
        public static readonly Vector2 _2x0_ = new Vector2(2, 0);
        /// <summary>
        /// _2x0__ repeats (2, 0). Adding (1, 0) to it gives (3, 0), which equals _3x0_. Moving
        /// between groups is plain vector arithmetic on these values.
        /// </summary>
        public static readonly Vector2 _2x0__ = new Vector2(2, 0);
        
        public static readonly Vector2 _2x1_Oldroot_Fringes = new Vector2(2, 1);
        /// <summary>
        /// Oldroot_Fringes labels (2, 1) and (2, 2). The next two points up, (2, 3) and (2, 4), use
        /// the different label Oldroot_Forest, so the two labels are separate identifier text even
        /// though they begin alike.
        /// </summary>
        public static readonly Vector2 _2x1_Oldroot_Fringes_ = new Vector2(2, 1);
        
        public static readonly Vector2 _2x2_Oldroot_Fringes = new Vector2(2, 2);
        public static readonly Vector2 _2x2_Oldroot_Fringes_ = new Vector2(2, 2);
        
        public static readonly Vector2 _2x3_Oldroot_Forest = new Vector2(2, 3);
        public static readonly Vector2 _2x3_Oldroot_Forest_ = new Vector2(2, 3);
        
        
        public static readonly Vector2 _2x4_Oldroot_Forest = new Vector2(2, 4);
        public static readonly Vector2 _2x4_Oldroot_Forest_ = new Vector2(2, 4);
        
        /// <summary>
        /// Forests_Edge appears at (2, 5) and (2, 7), with The_Green_Coppice at (2, 6) between
        /// them. Entries sharing a label need not be adjacent in y.
        /// </summary>
        public static readonly Vector2 _2x5_Forests_Edge = new Vector2(2, 5);
        public static readonly Vector2 _2x5_Forests_Edge_ = new Vector2(2, 5);
        
        public static readonly Vector2 _2x6_The_Green_Coppice = new Vector2(2, 6);
        public static readonly Vector2 _2x6_The_Green_Coppice_ = new Vector2(2, 6);
        
        
        public static readonly Vector2 _2x7_Forests_Edge = new Vector2(2, 7);
        public static readonly Vector2 _2x7_Forests_Edge_ = new Vector2(2, 7);
        
        public static readonly Vector2 _2x8_Prowlers_Thicket = new Vector2(2, 8);
        public static readonly Vector2 _2x8_Prowlers_Thicket_ = new Vector2(2, 8);
        
        /// <summary>
        /// Thornhill alone labels (2, 9) and (2, 11), while (2, 10) carries Thornhill_City. Code
        /// that matches names by prefix would catch both labels, while an exact match would not.
        /// </summary>
        public static readonly Vector2 _2x9_Thornhill = new Vector2(2, 9);
        public static readonly Vector2 _2x9_Thornhill_ = new Vector2(2, 9);
        
        /// <summary>
        /// _2x10_Thornhill_City is one of ten points with this label: (2, 10), then x 3, 4 and 5
        /// each with y 9, 10 and 11.
        /// </summary>
        public static readonly Vector2 _2x10_Thornhill_City = new Vector2(2, 10);
        public static readonly Vector2 _2x10_Thornhill_City_ = new Vector2(2, 10);
        
        public static readonly Vector2 _2x11_Thornhill = new Vector2(2, 11);
        public static readonly Vector2 _2x11_Thornhill_ = new Vector2(2, 11);
        
        public static readonly Vector2 _2x12_ = new Vector2(2, 12);
        public static readonly Vector2 _2x12__ = new Vector2(2, 12);
        
        public static readonly Vector2 _2x13_ = new Vector2(2, 13);
        public static readonly Vector2 _2x13__ = new Vector2(2, 13);
        
        /// <summary>
        /// _2x14_The_Stewards_Gatehouse holds (2, 14), the top of the x = 2 group, which runs from
        /// y 0 to 14 without gaps.
        /// </summary>
        public static readonly Vector2 _2x14_The_Stewards_Gatehouse = new Vector2(2, 14);
        public static readonly Vector2 _2x14_The_Stewards_Gatehouse_ = new Vector2(2, 14);
        
        
        //region map3
        public static readonly Vector2 _3x0_ = new Vector2(3, 0);
        /// <summary>
        /// _3x0__ holds (3, 0). The subtraction _3x0_ - _2x0_ gives (1, 0), the same step seen
        /// between every pair of adjacent groups that share a y.
        /// </summary>
        public static readonly Vector2 _3x0__ = new Vector2(3, 0);
        
        /// <summary>
        /// West_Aure_Banks labels (3, 1) and (3, 2). Other entries use River_Aure_Banks and
        /// East_Aure_Banks, which are separate identifier text despite the shared words.
        /// </summary>
        public static readonly Vector2 _3x1_West_Aure_Banks = new Vector2(3, 1);
        public static readonly Vector2 _3x1_West_Aure_Banks_ = new Vector2(3, 1);
        
        public static readonly Vector2 _3x2_West_Aure_Banks = new Vector2(3, 2);
        public static readonly Vector2 _3x2_West_Aure_Banks_ = new Vector2(3, 2);
        
        /// <summary>
        /// Ashenside_Fields covers (3, 3), (3, 4), (3, 5) and (4, 5). A run of equal labels can
        /// step sideways in x as well as up in y.
        /// </summary>
        public static readonly Vector2 _3x3_Ashenside_Fields = new Vector2(3, 3);
        public static readonly Vector2 _3x3_Ashenside_Fields_ = new Vector2(3, 3);
        
        public static readonly Vector2 _3x4_Ashenside_Fields = new Vector2(3, 4);
        public static readonly Vector2 _3x4_Ashenside_Fields_ = new Vector2(3, 4);
        
        public static readonly Vector2 _3x5_Ashenside_Fields = new Vector2(3, 5);
        public static readonly Vector2 _3x5_Ashenside_Fields_ = new Vector2(3, 5);
        
        /// <summary>
        /// The_Green_Coppice covers (2, 6), (3, 6), (3, 7), (4, 6) and (4, 7), five points that
        /// spread across three groups.
        /// </summary>
        public static readonly Vector2 _3x6_The_Green_Coppice = new Vector2(3, 6);
        public static readonly Vector2 _3x6_The_Green_Coppice_ = new Vector2(3, 6);
        
        
        public static readonly Vector2 _3x7_The_Green_Coppice = new Vector2(3, 7);
        public static readonly Vector2 _3x7_The_Green_Coppice_ = new Vector2(3, 7);
        
        /// <summary>
        /// Golemwoods labels (3, 8) and (4, 8), and both sit directly below Thornhill_City entries
        /// at y 9 in the same groups.
        /// </summary>
        public static readonly Vector2 _3x8_Golemwoods = new Vector2(3, 8);
        public static readonly Vector2 _3x8_Golemwoods_ = new Vector2(3, 8);
        
        /// <summary>
        /// _3x9_Thornhill_City holds (3, 9). Vector2.Distance from here to _5x11_Thornhill_City is
        /// the square root of 8, about 2.83, the widest spread inside the nine points at x 3 to 5.
        /// </summary>
        public static readonly Vector2 _3x9_Thornhill_City = new Vector2(3, 9);
        public static readonly Vector2 _3x9_Thornhill_City_ = new Vector2(3, 9);
        
        public static readonly Vector2 _3x10_Thornhill_City = new Vector2(3, 10);
        public static readonly Vector2 _3x10_Thornhill_City_ = new Vector2(3, 10);
        
        public static readonly Vector2 _3x11_Thornhill_City = new Vector2(3, 11);
        public static readonly Vector2 _3x11_Thornhill_City_ = new Vector2(3, 11);
        
        public static readonly Vector2 _3x12_ = new Vector2(3, 12);
        public static readonly Vector2 _3x12__ = new Vector2(3, 12);
        
        public static readonly Vector2 _3x13_ = new Vector2(3, 13);
        public static readonly Vector2 _3x13__ = new Vector2(3, 13);
        
        /// <summary>
        /// _3x14_Small_Island_Upon_River_Aure is the longest name in the x = 3 group, but its value
        /// follows the same rule and holds (3, 14).
        /// </summary>
        public static readonly Vector2 _3x14_Small_Island_Upon_River_Aure = new Vector2(3, 14);
        public static readonly Vector2 _3x14_Small_Island_Upon_River_Aure_ = new Vector2(3, 14);
        
        
        
        //region map4
        public static readonly Vector2 _4x0_ = new Vector2(4, 0);
        /// <summary>
        /// _4x0__ holds (4, 0). The x = 4 group, like x = 0 through 3, has one pair for each y from
        /// 0 to 14.
        /// </summary>
        public static readonly Vector2 _4x0__ = new Vector2(4, 0);
        
        public static readonly Vector2 _4x1_ = new Vector2(4, 1);
        public static readonly Vector2 _4x1__ = new Vector2(4, 1);
        
        /// <summary>
        /// Mount_Silderstone labels seven points: (4, 2), (5, 1), (5, 2), (6, 0), (6, 1), (7, 0)
        /// and (8, 0). The smallest y in this set drops as x grows.
        /// </summary>
        public static readonly Vector2 _4x2_Mount_Silderstone = new Vector2(4, 2);
        public static readonly Vector2 _4x2_Mount_Silderstone_ = new Vector2(4, 2);
        
        /// <summary>
        /// Haywind covers (4, 3), (4, 4), (5, 3), (5, 4) and (5, 5). The longer labels
        /// Haywind_Outskirts, Haywind_Fields and Haywoods are distinct identifier text and are used
        /// at other points.
        /// </summary>
        public static readonly Vector2 _4x3_Haywind = new Vector2(4, 3);
        public static readonly Vector2 _4x3_Haywind_ = new Vector2(4, 3);
        
        public static readonly Vector2 _4x4_Haywind = new Vector2(4, 4);
        public static readonly Vector2 _4x4_Haywind_ = new Vector2(4, 4);
        
        public static readonly Vector2 _4x5_Ashenside_Fields = new Vector2(4, 5);
        public static readonly Vector2 _4x5_Ashenside_Fields_ = new Vector2(4, 5);
        
        public static readonly Vector2 _4x6_The_Green_Coppice = new Vector2(4, 6);
        public static readonly Vector2 _4x6_The_Green_Coppice_ = new Vector2(4, 6);
        
        public static readonly Vector2 _4x7_The_Green_Coppice = new Vector2(4, 7);
        public static readonly Vector2 _4x7_The_Green_Coppice_ = new Vector2(4, 7);
        
        /// <summary>
        /// _4x8_Golemwoods holds (4, 8). Its twin on the next line is equal to it, and
        /// _4x8_Golemwoods - _3x8_Golemwoods gives (1, 0).
        /// </summary>
        public static readonly Vector2 _4x8_Golemwoods = new Vector2(4, 8);
        public static readonly Vector2 _4x8_Golemwoods_ = new Vector2(4, 8);
        
        public static readonly Vector2 _4x9_Thornhill_City = new Vector2(4, 9);
        public static readonly Vector2 _4x9_Thornhill_City_ = new Vector2(4, 9);
        
        public static readonly Vector2 _4x10_Thornhill_City = new Vector2(4, 10);
        public static readonly Vector2 _4x10_Thornhill_City_ = new Vector2(4, 10);
        
        public static readonly Vector2 _4x11_Thornhill_City = new Vector2(4, 11);
        public static readonly Vector2 _4x11_Thornhill_City_ = new Vector2(4, 11);
        
        public static readonly Vector2 _4x12_ = new Vector2(4, 12);
        public static readonly Vector2 _4x12__ = new Vector2(4, 12);
        
        public static readonly Vector2 _4x13_ = new Vector2(4, 13);
        public static readonly Vector2 _4x13__ = new Vector2(4, 13);
        
        /// <summary>
        /// _4x14_ is unlabelled and closes the x = 4 group at y 14.
        /// </summary>
        public static readonly Vector2 _4x14_ = new Vector2(4, 14);
        public static readonly Vector2 _4x14__ = new Vector2(4, 14);
        
        
        //region map5
        public static readonly Vector2 _5x0_ = new Vector2(5, 0);
        /// <summary>
        /// _5x0__ holds (5, 0). Both names of a pair read as the same value, so switching a caller
        /// from one spelling to the other changes no result.
        /// </summary>
        public static readonly Vector2 _5x0__ = new Vector2(5, 0);
        
        public static readonly Vector2 _5x1_Mount_Silderstone = new Vector2(5, 1);
        public static readonly Vector2 _5x1_Mount_Silderstone_ = new Vector2(5, 1);
        
        public static readonly Vector2 _5x2_Mount_Silderstone = new Vector2(5, 2);
        public static readonly Vector2 _5x2_Mount_Silderstone_ = new Vector2(5, 2);
        
        public static readonly Vector2 _5x3_Haywind = new Vector2(5, 3);
        public static readonly Vector2 _5x3_Haywind_ = new Vector2(5, 3);
        
        
        public static readonly Vector2 _5x4_Haywind = new Vector2(5, 4);
        public static readonly Vector2 _5x4_Haywind_ = new Vector2(5, 4);
        
        public static readonly Vector2 _5x5_Haywind = new Vector2(5, 5);
        public static readonly Vector2 _5x5_Haywind_ = new Vector2(5, 5);
        
        /// <summary>
        /// _5x6_Aure_Cliffs is the only entry with this label, at (5, 6), just below
        /// River_Aure_Banks at (5, 7).
        /// </summary>
        public static readonly Vector2 _5x6_Aure_Cliffs = new Vector2(5, 6);
        public static readonly Vector2 _5x6_Aure_Cliffs_ = new Vector2(5, 6);
        
        public static readonly Vector2 _5x7_River_Aure_Banks = new Vector2(5, 7);
        public static readonly Vector2 _5x7_River_Aure_Banks_ = new Vector2(5, 7);
        
        public static readonly Vector2 _5x8_River_Aure_Banks = new Vector2(5, 8);
        public static readonly Vector2 _5x8_River_Aure_Banks_ = new Vector2(5, 8);
        
        public static readonly Vector2 _5x9_Thornhill_City = new Vector2(5, 9);
        public static readonly Vector2 _5x9_Thornhill_City_ = new Vector2(5, 9);
        
        public static readonly Vector2 _5x10_Thornhill_City = new Vector2(5, 10);
        public static readonly Vector2 _5x10_Thornhill_City_ = new Vector2(5, 10);
        
        public static readonly Vector2 _5x11_Thornhill_City = new Vector2(5, 11);
        public static readonly Vector2 _5x11_Thornhill_City_ = new Vector2(5, 11);
        
        public static readonly Vector2 _5x12_ = new Vector2(5, 12);
        public static readonly Vector2 _5x12__ = new Vector2(5, 12);
        
        /// <summary>
        /// Thornhill_Catacombs covers (5, 13), (5, 14) and (6, 14). Mixed with it at (6, 13) is
        /// Marauders_Underbelly, a different label.
        /// </summary>
        public static readonly Vector2 _5x13_Thornhill_Catacombs = new Vector2(5, 13);
        public static readonly Vector2 _5x13_Thornhill_Catacombs_ = new Vector2(5, 13);
        
        public static readonly Vector2 _5x14_Thornhill_Catacombs = new Vector2(5, 14);
        public static readonly Vector2 _5x14_Thornhill_Catacombs_ = new Vector2(5, 14);
        
        
        //region map6
        public static readonly Vector2 _6x0_Mount_Silderstone = new Vector2(6, 0);
        /// <summary>
        /// The x = 6 group starts with a labelled entry at y 0, Mount_Silderstone, unlike groups 0
        /// to 5, which start with an unlabelled (x, 0).
        /// </summary>
        public static readonly Vector2 _6x0_Mount_Silderstone_ = new Vector2(6, 0);
        
        public static readonly Vector2 _6x1_Mount_Silderstone = new Vector2(6, 1);
        public static readonly Vector2 _6x1_Mount_Silderstone_ = new Vector2(6, 1);
        
        public static readonly Vector2 _6x2_Haywind_Outskirts = new Vector2(6, 2);
        public static readonly Vector2 _6x2_Haywind_Outskirts_ = new Vector2(6, 2);
        
        public static readonly Vector2 _6x3_Haywind_Outskirts = new Vector2(6, 3);
        public static readonly Vector2 _6x3_Haywind_Outskirts_ = new Vector2(6, 3);
        
        public static readonly Vector2 _6x4_Haywind_Outskirts = new Vector2(6, 4);
        public static readonly Vector2 _6x4_Haywind_Outskirts_ = new Vector2(6, 4);
        
        public static readonly Vector2 _6x5_Haywind_Outskirts = new Vector2(6, 5);
        public static readonly Vector2 _6x5_Haywind_Outskirts_ = new Vector2(6, 5);
        
        /// <summary>
        /// River_Aure_Banks appears at (5, 7), (5, 8), (6, 6) and (6, 7). As with other labels, the
        /// points are recoverable only from the digits in each name.
        /// </summary>
        public static readonly Vector2 _6x6_River_Aure_Banks = new Vector2(6, 6);
        public static readonly Vector2 _6x6_River_Aure_Banks_ = new Vector2(6, 6);
        
        public static readonly Vector2 _6x7_River_Aure_Banks = new Vector2(6, 7);
        public static readonly Vector2 _6x7_River_Aure_Banks_ = new Vector2(6, 7);
        
        
        /// <summary>
        /// _6x8_ holds (6, 8) and has no label, although the entries just above and below it are
        /// labelled. Unlabelled entries can fall anywhere in a sequence, not only at its ends.
        /// </summary>
        public static readonly Vector2 _6x8_ = new Vector2(6, 8);
        public static readonly Vector2 _6x8__ = new Vector2(6, 8);
        
        /// <summary>
        /// Fenwater_Village labels (6, 9) and (7, 9), two points side by side in x at the same y.
        /// </summary>
        public static readonly Vector2 _6x9_Fenwater_Village = new Vector2(6, 9);
        public static readonly Vector2 _6x9_Fenwater_Village_ = new Vector2(6, 9);
        
        public static readonly Vector2 _6x10_ = new Vector2(6, 10);
        public static readonly Vector2 _6x10__ = new Vector2(6, 10);
        
        public static readonly Vector2 _6x11_ = new Vector2(6, 11);
        public static readonly Vector2 _6x11__ = new Vector2(6, 11);
        
        public static readonly Vector2 _6x12_ = new Vector2(6, 12);
        public static readonly Vector2 _6x12__ = new Vector2(6, 12);
        
        
        /// <summary>
        /// _6x13_Marauders_Underbelly holds (6, 13) and is the only entry with this label.
        /// </summary>
        public static readonly Vector2 _6x13_Marauders_Underbelly = new Vector2(6, 13);
        public static readonly Vector2 _6x13_Marauders_Underbelly_ = new Vector2(6, 13);
        
        public static readonly Vector2 _6x14_Thornhill_Catacombs = new Vector2(6, 14);
        public static readonly Vector2 _6x14_Thornhill_Catacombs_ = new Vector2(6, 14);
        
        
        //region map7
        public static readonly Vector2 _7x0_Mount_Silderstone = new Vector2(7, 0);
        /// <summary>
        /// _7x0_Mount_Silderstone_ repeats (7, 0), the second-to-last Mount_Silderstone point
        /// before (8, 0).
        /// </summary>
        public static readonly Vector2 _7x0_Mount_Silderstone_ = new Vector2(7, 0);
        
        public static readonly Vector2 _7x1_Ratcliffe_Village = new Vector2(7, 1);
        public static readonly Vector2 _7x1_Ratcliffe_Village_ = new Vector2(7, 1);
        
        public static readonly Vector2 _7x2_East_Aure_Banks = new Vector2(7, 2);
        public static readonly Vector2 _7x2_East_Aure_Banks_ = new Vector2(7, 2);
        
        public static readonly Vector2 _7x3_Grainwater = new Vector2(7, 3);
        public static readonly Vector2 _7x3_Grainwater_ = new Vector2(7, 3);
        
        public static readonly Vector2 _7x4_Haywind_Fields = new Vector2(7, 4);
        public static readonly Vector2 _7x4_Haywind_Fields_ = new Vector2(7, 4);
        
        /// <summary>
        /// The x = 7 group uses a different label at nearly every y from 1 to 7: Ratcliffe_Village,
        /// East_Aure_Banks, Grainwater, Haywind_Fields, Barnsmill_Estate, Meadows_Way and
        /// Sheltered_Grove, each a single point.
        /// </summary>
        public static readonly Vector2 _7x5_Barnsmill_Estate = new Vector2(7, 5);
        public static readonly Vector2 _7x5_Barnsmill_Estate_ = new Vector2(7, 5);
        
        public static readonly Vector2 _7x6_Meadows_Way = new Vector2(7, 6);
        public static readonly Vector2 _7x6_Meadows_Way_ = new Vector2(7, 6);
        
        public static readonly Vector2 _7x7_Sheltered_Grove = new Vector2(7, 7);
        public static readonly Vector2 _7x7_Sheltered_Grove_ = new Vector2(7, 7);
        
        
        public static readonly Vector2 _7x8_ = new Vector2(7, 8);
        public static readonly Vector2 _7x8__ = new Vector2(7, 8);
        
        public static readonly Vector2 _7x9_Fenwater_Village = new Vector2(7, 9);
        public static readonly Vector2 _7x9_Fenwater_Village_ = new Vector2(7, 9);
        
        /// <summary>
        /// Silvermirror_Fen starts here at (7, 10) and (7, 11). With the points at x 8 through 11
        /// and the far-off (17, 11), it is the label used most often in the class.
        /// </summary>
        public static readonly Vector2 _7x10_Silvermirror_Fen = new Vector2(7, 10);
        public static readonly Vector2 _7x10_Silvermirror_Fen_ = new Vector2(7, 10);
        
        public static readonly Vector2 _7x11_Silvermirror_Fen = new Vector2(7, 11);
        public static readonly Vector2 _7x11_Silvermirror_Fen_ = new Vector2(7, 11);
        
        public static readonly Vector2 _7x12_ = new Vector2(7, 12);
        public static readonly Vector2 _7x12__ = new Vector2(7, 12);
        
        /// <summary>
        /// Flooded_Cave labels (7, 13) and (8, 13), which sit next to each other at the same y.
        /// </summary>
        public static readonly Vector2 _7x13_Flooded_Cave = new Vector2(7, 13);
        public static readonly Vector2 _7x13_Flooded_Cave_ = new Vector2(7, 13);
        
        /// <summary>
        /// _7x14_Bandit_Fortress holds (7, 14) and closes the x = 7 group. That group also covers
        /// every y from 0 to 14.
        /// </summary>
        public static readonly Vector2 _7x14_Bandit_Fortress = new Vector2(7, 14);
        public static readonly Vector2 _7x14_Bandit_Fortress_ = new Vector2(7, 14);
        
        
        //region map8
        public static readonly Vector2 _8x0_Mount_Silderstone = new Vector2(8, 0);
        /// <summary>
        /// _8x0_Mount_Silderstone_ holds (8, 0), the last point with that label when the entries
        /// are read in order of x.
        /// </summary>
        public static readonly Vector2 _8x0_Mount_Silderstone_ = new Vector2(8, 0);
        
        public static readonly Vector2 _8x1_Forsaken_Woods = new Vector2(8, 1);
        public static readonly Vector2 _8x1_Forsaken_Woods_ = new Vector2(8, 1);
        
        /// <summary>
        /// Haywoods labels (8, 2) through (8, 5), four entries in a row with y rising by one each
        /// time.
        /// </summary>
        public static readonly Vector2 _8x2_Haywoods = new Vector2(8, 2);
        public static readonly Vector2 _8x2_Haywoods_ = new Vector2(8, 2);
        
        public static readonly Vector2 _8x3_Haywoods = new Vector2(8, 3);
        public static readonly Vector2 _8x3_Haywoods_ = new Vector2(8, 3);
        
        public static readonly Vector2 _8x4_Haywoods = new Vector2(8, 4);
        public static readonly Vector2 _8x4_Haywoods_ = new Vector2(8, 4);
        
        public static readonly Vector2 _8x5_Haywoods = new Vector2(8, 5);
        public static readonly Vector2 _8x5_Haywoods_ = new Vector2(8, 5);
        
        /// <summary>
        /// The_Mistywood covers (8, 6), (8, 7), (8, 8), (9, 7), (9, 8) and then y 5 to 8 for x 10,
        /// 11 and 12, fifteen points in all.
        /// </summary>
        public static readonly Vector2 _8x6_The_Mistywood = new Vector2(8, 6);
        public static readonly Vector2 _8x6_The_Mistywood_ = new Vector2(8, 6);
        
        public static readonly Vector2 _8x7_The_Mistywood = new Vector2(8, 7);
        public static readonly Vector2 _8x7_The_Mistywood_ = new Vector2(8, 7);
        
        public static readonly Vector2 _8x8_The_Mistywood = new Vector2(8, 8);
        public static readonly Vector2 _8x8_The_Mistywood_ = new Vector2(8, 8);
        
        public static readonly Vector2 _8x9_Silvermirror_Fen = new Vector2(8, 9);
        public static readonly Vector2 _8x9_Silvermirror_Fen_ = new Vector2(8, 9);
        
        public static readonly Vector2 _8x10_Silvermirror_Fen = new Vector2(8, 10);
        public static readonly Vector2 _8x10_Silvermirror_Fen_ = new Vector2(8, 10);
        
        public static readonly Vector2 _8x11_Silvermirror_Fen = new Vector2(8, 11);
        public static readonly Vector2 _8x11_Silvermirror_Fen_ = new Vector2(8, 11);
        
        public static readonly Vector2 _8x12_Silvermirror_Fen = new Vector2(8, 12);
        public static readonly Vector2 _8x12_Silvermirror_Fen_ = new Vector2(8, 12);
        
        public static readonly Vector2 _8x13_Flooded_Cave = new Vector2(8, 13);
        public static readonly Vector2 _8x13_Flooded_Cave_ = new Vector2(8, 13);
        
        /// <summary>
        /// _8x14_Character_Creation holds (8, 14). Like every entry, its meaning to other code
        /// comes only from how callers use (8, 14); nothing here attaches behaviour to it.
        /// </summary>
        public static readonly Vector2 _8x14_Character_Creation = new Vector2(8, 14);
        public static readonly Vector2 _8x14_Character_Creation_ = new Vector2(8, 14);
        
        //region map9
        public static readonly Vector2 _9x0_ = new Vector2(9, 0);
        /// <summary>
        /// _9x0__ holds (9, 0), an unlabelled start to the x = 9 group, which runs from y 0 to 14.
        /// </summary>
        public static readonly Vector2 _9x0__ = new Vector2(9, 0);
        
        public static readonly Vector2 _9x1_Forsaken_Woods = new Vector2(9, 1);
        public static readonly Vector2 _9x1_Forsaken_Woods_ = new Vector2(9, 1);
        
        /// <summary>
        /// Spruce_Shade_Forest labels (9, 2), (9, 3) and (10, 2). The similar Spruce_Shades_Rest
        /// and Spruce_Shade_Crypts are separate labels used at other points.
        /// </summary>
        public static readonly Vector2 _9x2_Spruce_Shade_Forest = new Vector2(9, 2);
        public static readonly Vector2 _9x2_Spruce_Shade_Forest_ = new Vector2(9, 2);
        
        public static readonly Vector2 _9x3_Spruce_Shade_Forest = new Vector2(9, 3);
        public static readonly Vector2 _9x3_Spruce_Shade_Forest_ = new Vector2(9, 3);
        
        public static readonly Vector2 _9x4_Timberwell_Village = new Vector2(9, 4);
        public static readonly Vector2 _9x4_Timberwell_Village_ = new Vector2(9, 4);
        
        /// <summary>
        /// _9x5_The_Stones_Heart holds (9, 5). _9x6_Fogs_Dwindling sits one step above it, and both
        /// are single-use labels.
        /// </summary>
        public static readonly Vector2 _9x5_The_Stones_Heart = new Vector2(9, 5);
        public static readonly Vector2 _9x5_The_Stones_Heart_ = new Vector2(9, 5);
        
        public static readonly Vector2 _9x6_Fogs_Dwindling = new Vector2(9, 6);
        public static readonly Vector2 _9x6_Fogs_Dwindling_ = new Vector2(9, 6);
        
        public static readonly Vector2 _9x7_The_Mistywood = new Vector2(9, 7);
        public static readonly Vector2 _9x7_The_Mistywood_ = new Vector2(9, 7);
        
        public static readonly Vector2 _9x8_The_Mistywood = new Vector2(9, 8);
        public static readonly Vector2 _9x8_The_Mistywood_ = new Vector2(9, 8);
        
        
        /// <summary>
        /// _9x9_ has no label and separates The_Mistywood at (9, 8) from Silvermirror_Fen at (9,
        /// 10).
        /// </summary>
        public static readonly Vector2 _9x9_ = new Vector2(9, 9);
        public static readonly Vector2 _9x9__ = new Vector2(9, 9);
        
        public static readonly Vector2 _9x10_Silvermirror_Fen = new Vector2(9, 10);
        public static readonly Vector2 _9x10_Silvermirror_Fen_ = new Vector2(9, 10);
        
        public static readonly Vector2 _9x11_Silvermirror_Fen = new Vector2(9, 11);
        public static readonly Vector2 _9x11_Silvermirror_Fen_ = new Vector2(9, 11);
        
        public static readonly Vector2 _9x12_Silvermirror_Fen = new Vector2(9, 12);
        public static readonly Vector2 _9x12_Silvermirror_Fen_ = new Vector2(9, 12);
        
        /// <summary>
        /// _9x13_Forbidden_Cave holds (9, 13). Its label differs from Flooded_Cave and from plain
        /// Cave even though the three end alike.
        /// </summary>
        public static readonly Vector2 _9x13_Forbidden_Cave = new Vector2(9, 13);
        public static readonly Vector2 _9x13_Forbidden_Cave_ = new Vector2(9, 13);
        
        public static readonly Vector2 _9x14_ = new Vector2(9, 14);
        public static readonly Vector2 _9x14__ = new Vector2(9, 14);
        
        
        //region map10
        public static readonly Vector2 _10x0_ = new Vector2(10, 0);
        /// <summary>
        /// _10x0__ holds (10, 0). The x = 10 group goes one step higher than the groups before it,
        /// up to y 15.
        /// </summary>
        public static readonly Vector2 _10x0__ = new Vector2(10, 0);
        
        public static readonly Vector2 _10x1_ = new Vector2(10, 1);
        public static readonly Vector2 _10x1__ = new Vector2(10, 1);
        
        public static readonly Vector2 _10x2_Spruce_Shade_Forest = new Vector2(10, 2);
        public static readonly Vector2 _10x2_Spruce_Shade_Forest_ = new Vector2(10, 2);
        
        /// <summary>
        /// Spruce_Shades_Rest labels (10, 3), (11, 2) and (11, 3).
        /// </summary>
        public static readonly Vector2 _10x3_Spruce_Shades_Rest = new Vector2(10, 3);
        public static readonly Vector2 _10x3_Spruce_Shades_Rest_ = new Vector2(10, 3);
        
        public static readonly Vector2 _10x4_Mossneedle_Pond = new Vector2(10, 4);
        public static readonly Vector2 _10x4_Mossneedle_Pond_ = new Vector2(10, 4);
        
        public static readonly Vector2 _10x5_The_Mistywood = new Vector2(10, 5);
        public static readonly Vector2 _10x5_The_Mistywood_ = new Vector2(10, 5);
        
        public static readonly Vector2 _10x6_The_Mistywood = new Vector2(10, 6);
        public static readonly Vector2 _10x6_The_Mistywood_ = new Vector2(10, 6);
        
        public static readonly Vector2 _10x7_The_Mistywood = new Vector2(10, 7);
        public static readonly Vector2 _10x7_The_Mistywood_ = new Vector2(10, 7);
        
        public static readonly Vector2 _10x8_The_Mistywood = new Vector2(10, 8);
        public static readonly Vector2 _10x8_The_Mistywood_ = new Vector2(10, 8);
        
        /// <summary>
        /// _10x9_ is unlabelled, like _9x9_ and _11x9_. These three points separate The_Mistywood
        /// entries below from Silvermirror_Fen entries above.
        /// </summary>
        public static readonly Vector2 _10x9_ = new Vector2(10, 9);
        public static readonly Vector2 _10x9__ = new Vector2(10, 9);
        
        public static readonly Vector2 _10x10_Silvermirror_Fen = new Vector2(10, 10);
        public static readonly Vector2 _10x10_Silvermirror_Fen_ = new Vector2(10, 10);
        
        public static readonly Vector2 _10x11_Silvermirror_Fen = new Vector2(10, 11);
        public static readonly Vector2 _10x11_Silvermirror_Fen_ = new Vector2(10, 11);
        
        public static readonly Vector2 _10x12_Silvermirror_Fen = new Vector2(10, 12);
        public static readonly Vector2 _10x12_Silvermirror_Fen_ = new Vector2(10, 12);
        
        /// <summary>
        /// _10x13_Sunken_Tunnels holds (10, 13), followed at y 14 by Dark_Ravine. Each label
        /// appears only once.
        /// </summary>
        public static readonly Vector2 _10x13_Sunken_Tunnels = new Vector2(10, 13);
        public static readonly Vector2 _10x13_Sunken_Tunnels_ = new Vector2(10, 13);
        
        public static readonly Vector2 _10x14_Dark_Ravine = new Vector2(10, 14);
        public static readonly Vector2 _10x14_Dark_Ravine_ = new Vector2(10, 14);
        
        /// <summary>
        /// _10x15_The_Blackhairs_Nest holds (10, 15), the first y of 15 in the class. A loop that
        /// stops at y 14 would miss it.
        /// </summary>
        public static readonly Vector2 _10x15_The_Blackhairs_Nest = new Vector2(10, 15);
        public static readonly Vector2 _10x15_The_Blackhairs_Nest_ = new Vector2(10, 15);
        
        
        //region map11
        public static readonly Vector2 _11x0_ = new Vector2(11, 0);
        /// <summary>
        /// _11x0__ holds (11, 0). Like x = 10, the x = 11 group runs from y 0 up to y 15.
        /// </summary>
        public static readonly Vector2 _11x0__ = new Vector2(11, 0);
        
        public static readonly Vector2 _11x1_ = new Vector2(11, 1);
        public static readonly Vector2 _11x1__ = new Vector2(11, 1);
        
        public static readonly Vector2 _11x2_Spruce_Shades_Rest = new Vector2(11, 2);
        public static readonly Vector2 _11x2_Spruce_Shades_Rest_ = new Vector2(11, 2);
        
        public static readonly Vector2 _11x3_Spruce_Shades_Rest = new Vector2(11, 3);
        public static readonly Vector2 _11x3_Spruce_Shades_Rest_ = new Vector2(11, 3);
        
        /// <summary>
        /// _11x4_ has no label and sits between Spruce_Shades_Rest at (11, 3) and The_Mistywood at
        /// (11, 5).
        /// </summary>
        public static readonly Vector2 _11x4_ = new Vector2(11, 4);
        public static readonly Vector2 _11x4__ = new Vector2(11, 4);
        
        public static readonly Vector2 _11x5_The_Mistywood = new Vector2(11, 5);
        public static readonly Vector2 _11x5_The_Mistywood_ = new Vector2(11, 5);
        
        public static readonly Vector2 _11x6_The_Mistywood = new Vector2(11, 6);
        public static readonly Vector2 _11x6_The_Mistywood_ = new Vector2(11, 6);
        
        public static readonly Vector2 _11x7_The_Mistywood = new Vector2(11, 7);
        public static readonly Vector2 _11x7_The_Mistywood_ = new Vector2(11, 7);
        
        public static readonly Vector2 _11x8_The_Mistywood = new Vector2(11, 8);
        public static readonly Vector2 _11x8_The_Mistywood_ = new Vector2(11, 8);
        
        public static readonly Vector2 _11x9_ = new Vector2(11, 9);
        public static readonly Vector2 _11x9__ = new Vector2(11, 9);
        
        public static readonly Vector2 _11x10_Silvermirror_Fen = new Vector2(11, 10);
        public static readonly Vector2 _11x10_Silvermirror_Fen_ = new Vector2(11, 10);
        
        public static readonly Vector2 _11x11_Silvermirror_Fen = new Vector2(11, 11);
        public static readonly Vector2 _11x11_Silvermirror_Fen_ = new Vector2(11, 11);
        
        public static readonly Vector2 _11x12_Silvermirror_Fen = new Vector2(11, 12);
        public static readonly Vector2 _11x12_Silvermirror_Fen_ = new Vector2(11, 12);
        
        /// <summary>
        /// _11x13_Crustacean_Chamber holds (11, 13), and the unlabelled _11x14_ comes next in the
        /// sequence.
        /// </summary>
        public static readonly Vector2 _11x13_Crustacean_Chamber = new Vector2(11, 13);
        public static readonly Vector2 _11x13_Crustacean_Chamber_ = new Vector2(11, 13);
        
        public static readonly Vector2 _11x14_ = new Vector2(11, 14);
        public static readonly Vector2 _11x14__ = new Vector2(11, 14);
        
        /// <summary>
        /// _11x15_Cave holds (11, 15). The bare label Cave is also used at (13, 4), (13, 5), (14,
        /// 7), (14, 8) and at several points with x from 16 to 19.
        /// </summary>
        public static readonly Vector2 _11x15_Cave = new Vector2(11, 15);
        public static readonly Vector2 _11x15_Cave_ = new Vector2(11, 15);
        
        
        
        
        //region map12
        public static readonly Vector2 _12x0_ = new Vector2(12, 0);
        /// <summary>
        /// _12x0__ holds (12, 0). In the x = 12 group, y 0 to 4 and y 9 to 13 are unlabelled, and
        /// labels appear only at y 5 to 8 and at 14.
        /// </summary>
        public static readonly Vector2 _12x0__ = new Vector2(12, 0);
        
        public static readonly Vector2 _12x1_ = new Vector2(12, 1);
        public static readonly Vector2 _12x1__ = new Vector2(12, 1);
        
        public static readonly Vector2 _12x2_ = new Vector2(12, 2);
        public static readonly Vector2 _12x2__ = new Vector2(12, 2);
        
        public static readonly Vector2 _12x3_ = new Vector2(12, 3);
        public static readonly Vector2 _12x3__ = new Vector2(12, 3);
        
        public static readonly Vector2 _12x4_ = new Vector2(12, 4);
        public static readonly Vector2 _12x4__ = new Vector2(12, 4);
        
        public static readonly Vector2 _12x5_The_Mistywood = new Vector2(12, 5);
        public static readonly Vector2 _12x5_The_Mistywood_ = new Vector2(12, 5);
        
        public static readonly Vector2 _12x6_The_Mistywood = new Vector2(12, 6);
        public static readonly Vector2 _12x6_The_Mistywood_ = new Vector2(12, 6);
        
        public static readonly Vector2 _12x7_The_Mistywood = new Vector2(12, 7);
        public static readonly Vector2 _12x7_The_Mistywood_ = new Vector2(12, 7);
        
        public static readonly Vector2 _12x8_The_Mistywood = new Vector2(12, 8);
        public static readonly Vector2 _12x8_The_Mistywood_ = new Vector2(12, 8);
        
        public static readonly Vector2 _12x9_ = new Vector2(12, 9);
        public static readonly Vector2 _12x9__ = new Vector2(12, 9);
        
        public static readonly Vector2 _12x10_ = new Vector2(12, 10);
        public static readonly Vector2 _12x10__ = new Vector2(12, 10);
        
        public static readonly Vector2 _12x11_ = new Vector2(12, 11);
        public static readonly Vector2 _12x11__ = new Vector2(12, 11);
        
        public static readonly Vector2 _12x12_ = new Vector2(12, 12);
        public static readonly Vector2 _12x12__ = new Vector2(12, 12);
        
        public static readonly Vector2 _12x13_ = new Vector2(12, 13);
        public static readonly Vector2 _12x13__ = new Vector2(12, 13);
        
        /// <summary>
        /// _12x14_Barnsmills_Basement holds (12, 14). Its label is different identifier text from
        /// Barnsmill_Estate at (7, 5).
        /// </summary>
        public static readonly Vector2 _12x14_Barnsmills_Basement = new Vector2(12, 14);
        public static readonly Vector2 _12x14_Barnsmills_Basement_ = new Vector2(12, 14);
        
        
        
        //region map13
        public static readonly Vector2 _13x0_Spruce_Shade_Crypts = new Vector2(13, 0);
        /// <summary>
        /// Spruce_Shade_Crypts opens the x = 13 group and covers y 0 to 2 for both x 13 and x 14,
        /// six points in all.
        /// </summary>
        public static readonly Vector2 _13x0_Spruce_Shade_Crypts_ = new Vector2(13, 0);
        
        public static readonly Vector2 _13x1_Spruce_Shade_Crypts = new Vector2(13, 1);
        public static readonly Vector2 _13x1_Spruce_Shade_Crypts_ = new Vector2(13, 1);
        
        public static readonly Vector2 _13x2_Spruce_Shade_Crypts = new Vector2(13, 2);
        public static readonly Vector2 _13x2_Spruce_Shade_Crypts_ = new Vector2(13, 2);
        
        /// <summary>
        /// _13x3_Tomb_of_the_Elder_Druid holds (13, 3). As with every name here, the underscores
        /// are only identifier characters and leave the value unchanged.
        /// </summary>
        public static readonly Vector2 _13x3_Tomb_of_the_Elder_Druid = new Vector2(13, 3);
        public static readonly Vector2 _13x3_Tomb_of_the_Elder_Druid_ = new Vector2(13, 3);
        
        public static readonly Vector2 _13x4_Cave = new Vector2(13, 4);
        public static readonly Vector2 _13x4_Cave_ = new Vector2(13, 4);
        
        public static readonly Vector2 _13x5_Cave = new Vector2(13, 5);
        public static readonly Vector2 _13x5_Cave_ = new Vector2(13, 5);
        
        /// <summary>
        /// Greywall_Dungeons labels (13, 6), (13, 7) and (14, 6). It is distinct from the
        /// Dungeons_of_Greywall__ names at x 16 and 17.
        /// </summary>
        public static readonly Vector2 _13x6_Greywall_Dungeons = new Vector2(13, 6);
        public static readonly Vector2 _13x6_Greywall_Dungeons_ = new Vector2(13, 6);
        
        public static readonly Vector2 _13x7_Greywall_Dungeons = new Vector2(13, 7);
        public static readonly Vector2 _13x7_Greywall_Dungeons_ = new Vector2(13, 7);
        
        /// <summary>
        /// The_Hallowed_Cave labels (13, 8), (13, 9) and (14, 9), and Ethereal_Cave labels (13, 10)
        /// and (14, 10).
        /// </summary>
        public static readonly Vector2 _13x8_The_Hallowed_Cave = new Vector2(13, 8);
        public static readonly Vector2 _13x8_The_Hallowed_Cave_ = new Vector2(13, 8);
        
        public static readonly Vector2 _13x9_The_Hallowed_Cave = new Vector2(13, 9);
        public static readonly Vector2 _13x9_The_Hallowed_Cave_ = new Vector2(13, 9);
        
        public static readonly Vector2 _13x10_Ethereal_Cave = new Vector2(13, 10);
        public static readonly Vector2 _13x10_Ethereal_Cave_ = new Vector2(13, 10);
        
        public static readonly Vector2 _13x11_Hidden_Mistywood_Grove = new Vector2(13, 11);
        public static readonly Vector2 _13x11_Hidden_Mistywood_Grove_ = new Vector2(13, 11);
        
        public static readonly Vector2 _13x12_ = new Vector2(13, 12);
        public static readonly Vector2 _13x12__ = new Vector2(13, 12);
        
        public static readonly Vector2 _13x13_ = new Vector2(13, 13);
        public static readonly Vector2 _13x13__ = new Vector2(13, 13);
        
        public static readonly Vector2 _13x14_ = new Vector2(13, 14);
        public static readonly Vector2 _13x14__ = new Vector2(13, 14);
        
        /// <summary>
        /// _13x15_Forest_Troll_Hideout holds (13, 15), and the x = 13 group runs from y 0 to y 15.
        /// </summary>
        public static readonly Vector2 _13x15_Forest_Troll_Hideout = new Vector2(13, 15);
        public static readonly Vector2 _13x15_Forest_Troll_Hideout_ = new Vector2(13, 15);
        
        
        //region map14
        public static readonly Vector2 _14x0_Spruce_Shade_Crypts = new Vector2(14, 0);
        /// <summary>
        /// _14x0_Spruce_Shade_Crypts_ repeats (14, 0). The x = 14 group covers y 0 through 14.
        /// </summary>
        public static readonly Vector2 _14x0_Spruce_Shade_Crypts_ = new Vector2(14, 0);
        
        public static readonly Vector2 _14x1_Spruce_Shade_Crypts = new Vector2(14, 1);
        public static readonly Vector2 _14x1_Spruce_Shade_Crypts_ = new Vector2(14, 1);
        
        public static readonly Vector2 _14x2_Spruce_Shade_Crypts = new Vector2(14, 2);
        public static readonly Vector2 _14x2_Spruce_Shade_Crypts_ = new Vector2(14, 2);
        
        public static readonly Vector2 _14x3_Wolfbrothers_Sanctum = new Vector2(14, 3);
        public static readonly Vector2 _14x3_Wolfbrothers_Sanctum_ = new Vector2(14, 3);
        
        /// <summary>
        /// Ratcliffe_Mines labels (14, 4) and (14, 5). Ratcliffe_Village at (7, 1) is a separate
        /// label.
        /// </summary>
        public static readonly Vector2 _14x4_Ratcliffe_Mines = new Vector2(14, 4);
        public static readonly Vector2 _14x4_Ratcliffe_Mines_ = new Vector2(14, 4);
        
        public static readonly Vector2 _14x5_Ratcliffe_Mines = new Vector2(14, 5);
        public static readonly Vector2 _14x5_Ratcliffe_Mines_ = new Vector2(14, 5);
        
        public static readonly Vector2 _14x6_Greywall_Dungeons = new Vector2(14, 6);
        public static readonly Vector2 _14x6_Greywall_Dungeons_ = new Vector2(14, 6);
        
        public static readonly Vector2 _14x7_Cave = new Vector2(14, 7);
        public static readonly Vector2 _14x7_Cave_ = new Vector2(14, 7);
        
        public static readonly Vector2 _14x8_Cave = new Vector2(14, 8);
        public static readonly Vector2 _14x8_Cave_ = new Vector2(14, 8);
        
        public static readonly Vector2 _14x9_The_Hallowed_Cave = new Vector2(14, 9);
        public static readonly Vector2 _14x9_The_Hallowed_Cave_ = new Vector2(14, 9);
        
        public static readonly Vector2 _14x10_Ethereal_Cave = new Vector2(14, 10);
        public static readonly Vector2 _14x10_Ethereal_Cave_ = new Vector2(14, 10);
        
        public static readonly Vector2 _14x11_Crypt = new Vector2(14, 11);
        public static readonly Vector2 _14x11_Crypt_ = new Vector2(14, 11);
        
        public static readonly Vector2 _14x12_Graveyard = new Vector2(14, 12);
        public static readonly Vector2 _14x12_Graveyard_ = new Vector2(14, 12);
        
        /// <summary>
        /// _14x13_Ruins_dungeon holds (14, 13). Identifiers are case-sensitive, so any code that
        /// builds or matches these names must keep the lowercase letter as written.
        /// </summary>
        public static readonly Vector2 _14x13_Ruins_dungeon = new Vector2(14, 13);
        public static readonly Vector2 _14x13_Ruins_dungeon_ = new Vector2(14, 13);
        
        public static readonly Vector2 _14x14_The_Incel_Room = new Vector2(14, 14);
        public static readonly Vector2 _14x14_The_Incel_Room_ = new Vector2(14, 14);
        
        //region map15
        public static readonly Vector2 _15x0_Lordswood = new Vector2(15, 0);
        /// <summary>
        /// Lordswood labels y 0 to 4 at x 15 and at (16, 0), (16, 1), (16, 4), (17, 0) and (17, 4).
        /// </summary>
        public static readonly Vector2 _15x0_Lordswood_ = new Vector2(15, 0);
        
        public static readonly Vector2 _15x1_Lordswood = new Vector2(15, 1);
        public static readonly Vector2 _15x1_Lordswood_ = new Vector2(15, 1);
        
        public static readonly Vector2 _15x2_Lordswood = new Vector2(15, 2);
        public static readonly Vector2 _15x2_Lordswood_ = new Vector2(15, 2);
        
        public static readonly Vector2 _15x3_Lordswood = new Vector2(15, 3);
        public static readonly Vector2 _15x3_Lordswood_ = new Vector2(15, 3);
        
        public static readonly Vector2 _15x4_Lordswood = new Vector2(15, 4);
        public static readonly Vector2 _15x4_Lordswood_ = new Vector2(15, 4);
        
        public static readonly Vector2 _15x5_ = new Vector2(15, 5);
        public static readonly Vector2 _15x5__ = new Vector2(15, 5);
        
        public static readonly Vector2 _15x6_ = new Vector2(15, 6);
        public static readonly Vector2 _15x6__ = new Vector2(15, 6);
        
        public static readonly Vector2 _15x7_ = new Vector2(15, 7);
        public static readonly Vector2 _15x7__ = new Vector2(15, 7);
        
        /// <summary>
        /// The x = 15 group jumps from y 7 to y 10. No field holds (15, 8) or (15, 9), so new
        /// Vector2(15, 8) equals none of the entries.
        /// </summary>
        public static readonly Vector2 _15x10_Underground_Tunnel = new Vector2(15, 10);
        public static readonly Vector2 _15x10_Underground_Tunnel_ = new Vector2(15, 10);
        
        public static readonly Vector2 _15x11_Underground_Tunnel = new Vector2(15, 11);
        public static readonly Vector2 _15x11_Underground_Tunnel_ = new Vector2(15, 11);
        
        
        //region map16
        public static readonly Vector2 _16x0_Lordswood = new Vector2(16, 0);
        /// <summary>
        /// In the x = 16 group, y 5 and y 9 are absent. _16x4_Lordswood is followed directly by
        /// _16x6_Temple_of_Etherlight_Ruins.
        /// </summary>
        public static readonly Vector2 _16x0_Lordswood_ = new Vector2(16, 0);
        
        public static readonly Vector2 _16x1_Lordswood = new Vector2(16, 1);
        public static readonly Vector2 _16x1_Lordswood_ = new Vector2(16, 1);
        
        public static readonly Vector2 _16x2_Aercrest_Grounds = new Vector2(16, 2);
        public static readonly Vector2 _16x2_Aercrest_Grounds_ = new Vector2(16, 2);
        
        public static readonly Vector2 _16x3_Aercrest_Grounds = new Vector2(16, 3);
        public static readonly Vector2 _16x3_Aercrest_Grounds_ = new Vector2(16, 3);
        
        public static readonly Vector2 _16x4_Lordswood = new Vector2(16, 4);
        public static readonly Vector2 _16x4_Lordswood_ = new Vector2(16, 4);
        
        /// <summary>
        /// Temple_of_Etherlight names cover (16, 6), (16, 7), (16, 8), (17, 7), (17, 8) and (18,
        /// 7), with different suffixes such as Ruins, Portal_Chambers, Guardians_Chamber and
        /// Scrying_Chamber.
        /// </summary>
        public static readonly Vector2 _16x6_Temple_of_Etherlight_Ruins = new Vector2(16, 6);
        public static readonly Vector2 _16x6_Temple_of_Etherlight_Ruins_ = new Vector2(16, 6);
        
        public static readonly Vector2 _16x7_Temple_of_Etherlight_Portal_Chambers = new Vector2(16, 7);
        public static readonly Vector2 _16x7_Temple_of_Etherlight_Portal_Chambers_ = new Vector2(16, 7);
        
        public static readonly Vector2 _16x8_Temple_of_Etherlight_Guardians_Chamber = new Vector2(16, 8);
        public static readonly Vector2 _16x8_Temple_of_Etherlight_Guardians_Chamber_ = new Vector2(16, 8);
        
        public static readonly Vector2 _16x10_Cave = new Vector2(16, 10);
        public static readonly Vector2 _16x10_Cave_ = new Vector2(16, 10);
        
        public static readonly Vector2 _16x11_Cave = new Vector2(16, 11);
        public static readonly Vector2 _16x11_Cave_ = new Vector2(16, 11);
        
        public static readonly Vector2 _16x12_Witchs_Barrow = new Vector2(16, 12);
        public static readonly Vector2 _16x12_Witchs_Barrow_ = new Vector2(16, 12);
        
        /// <summary>
        /// The double underscore in Dungeons_of_Greywall__The_Upper_Halls is part of the
        /// identifier. Upper_Halls covers (16, 13), (16, 14), (17, 13) and (17, 14).
        /// </summary>
        public static readonly Vector2 _16x13_Dungeons_of_Greywall__The_Upper_Halls = new Vector2(16, 13);
        public static readonly Vector2 _16x13_Dungeons_of_Greywall__The_Upper_Halls_ = new Vector2(16, 13);
        
        public static readonly Vector2 _16x14_Dungeons_of_Greywall__The_Upper_Halls = new Vector2(16, 14);
        public static readonly Vector2 _16x14_Dungeons_of_Greywall__The_Upper_Halls_ = new Vector2(16, 14);
        
        public static readonly Vector2 _16x15_Dungeons_of_Greywall__The_Oubliette = new Vector2(16, 15);
        public static readonly Vector2 _16x15_Dungeons_of_Greywall__The_Oubliette_ = new Vector2(16, 15);
        
        /// <summary>
        /// _16x16_Dungeons_of_Greywall__The_Oubliette holds (16, 16), the largest y in the class.
        /// The Oubliette also appears at (16, 15), (17, 15) and (17, 16).
        /// </summary>
        public static readonly Vector2 _16x16_Dungeons_of_Greywall__The_Oubliette = new Vector2(16, 16);
        public static readonly Vector2 _16x16_Dungeons_of_Greywall__The_Oubliette_ = new Vector2(16, 16);
        
        
        //region map17
        public static readonly Vector2 _17x0_Lordswood = new Vector2(17, 0);
        /// <summary>
        /// The x = 17 group leaves out y 9 and y 12 and otherwise runs from 0 to 16.
        /// </summary>
        public static readonly Vector2 _17x0_Lordswood_ = new Vector2(17, 0);
        
        public static readonly Vector2 _17x1_Aercrest_Grounds = new Vector2(17, 1);
        public static readonly Vector2 _17x1_Aercrest_Grounds_ = new Vector2(17, 1);
        
        /// <summary>
        /// _17x2_Aercrest_Manor is a single point inside Aercrest_Grounds. That label is at (16,
        /// 2), (16, 3), (17, 1), (17, 3) and (18, 1) to (18, 3).
        /// </summary>
        public static readonly Vector2 _17x2_Aercrest_Manor = new Vector2(17, 2);
        public static readonly Vector2 _17x2_Aercrest_Manor_ = new Vector2(17, 2);
        
        public static readonly Vector2 _17x3_Aercrest_Grounds = new Vector2(17, 3);
        public static readonly Vector2 _17x3_Aercrest_Grounds_ = new Vector2(17, 3);
        
        public static readonly Vector2 _17x4_Lordswood = new Vector2(17, 4);
        public static readonly Vector2 _17x4_Lordswood_ = new Vector2(17, 4);
        
        public static readonly Vector2 _17x5_ = new Vector2(17, 5);
        public static readonly Vector2 _17x5__ = new Vector2(17, 5);
        
        /// <summary>
        /// Thornhill_Dungeons labels (17, 6) and (18, 6), apart from the Thornhill and
        /// Thornhill_City points at x 2 to 5.
        /// </summary>
        public static readonly Vector2 _17x6_Thornhill_Dungeons = new Vector2(17, 6);
        public static readonly Vector2 _17x6_Thornhill_Dungeons_ = new Vector2(17, 6);
        
        public static readonly Vector2 _17x7_Temple_of_Etherlight_Ruins = new Vector2(17, 7);
        public static readonly Vector2 _17x7_Temple_of_Etherlight_Ruins_ = new Vector2(17, 7);
        
        public static readonly Vector2 _17x8_Temple_of_Etherlight_Scrying_Chamber = new Vector2(17, 8);
        public static readonly Vector2 _17x8_Temple_of_Etherlight_Scrying_Chamber_ = new Vector2(17, 8);
        
        public static readonly Vector2 _17x10_Cave = new Vector2(17, 10);
        public static readonly Vector2 _17x10_Cave_ = new Vector2(17, 10);
        
        /// <summary>
        /// _17x11_Silvermirror_Fen holds (17, 11). Vector2.Distance to _11x11_Silvermirror_Fen is
        /// 6, so points that share this label can lie far apart.
        /// </summary>
        public static readonly Vector2 _17x11_Silvermirror_Fen = new Vector2(17, 11);
        public static readonly Vector2 _17x11_Silvermirror_Fen_ = new Vector2(17, 11);
        
        public static readonly Vector2 _17x13_Dungeons_of_Greywall__The_Upper_Halls = new Vector2(17, 13);
        public static readonly Vector2 _17x13_Dungeons_of_Greywall__The_Upper_Halls_ = new Vector2(17, 13);
        
        public static readonly Vector2 _17x14_Dungeons_of_Greywall__The_Upper_Halls = new Vector2(17, 14);
        public static readonly Vector2 _17x14_Dungeons_of_Greywall__The_Upper_Halls_ = new Vector2(17, 14);
        
        public static readonly Vector2 _17x15_Dungeons_of_Greywall__The_Oubliette = new Vector2(17, 15);
        public static readonly Vector2 _17x15_Dungeons_of_Greywall__The_Oubliette_ = new Vector2(17, 15);
        
        public static readonly Vector2 _17x16_Dungeons_of_Greywall__The_Oubliette = new Vector2(17, 16);
        public static readonly Vector2 _17x16_Dungeons_of_Greywall__The_Oubliette_ = new Vector2(17, 16);
        
        //region map18
        public static readonly Vector2 _18x0_ = new Vector2(18, 0);
        /// <summary>
        /// The x = 18 group holds y 0 to 3, 6, 7, 10, 11 and 13 to 16. Lookups for (18, 4), (18,
        /// 5), (18, 8), (18, 9) or (18, 12) find no field.
        /// </summary>
        public static readonly Vector2 _18x0__ = new Vector2(18, 0);
        
        public static readonly Vector2 _18x1_Aercrest_Grounds = new Vector2(18, 1);
        public static readonly Vector2 _18x1_Aercrest_Grounds_ = new Vector2(18, 1);
        
        public static readonly Vector2 _18x2_Aercrest_Grounds = new Vector2(18, 2);
        public static readonly Vector2 _18x2_Aercrest_Grounds_ = new Vector2(18, 2);
        
        public static readonly Vector2 _18x3_Aercrest_Grounds = new Vector2(18, 3);
        public static readonly Vector2 _18x3_Aercrest_Grounds_ = new Vector2(18, 3);
        
        public static readonly Vector2 _18x6_Thornhill_Dungeons = new Vector2(18, 6);
        public static readonly Vector2 _18x6_Thornhill_Dungeons_ = new Vector2(18, 6);
        
        public static readonly Vector2 _18x7_Temple_of_Etherlight_Ruins = new Vector2(18, 7);
        public static readonly Vector2 _18x7_Temple_of_Etherlight_Ruins_ = new Vector2(18, 7);
        
        public static readonly Vector2 _18x10_Cave = new Vector2(18, 10);
        public static readonly Vector2 _18x10_Cave_ = new Vector2(18, 10);
        
        public static readonly Vector2 _18x11_Cave = new Vector2(18, 11);
        public static readonly Vector2 _18x11_Cave_ = new Vector2(18, 11);
        
        /// <summary>
        /// Staff_Quarters covers (18, 13), (18, 14), (19, 13) and (19, 14), and The_Jails covers
        /// (18, 15) and (19, 15).
        /// </summary>
        public static readonly Vector2 _18x13_Dungeons_of_Greywall__Staff_Quarters = new Vector2(18, 13);
        public static readonly Vector2 _18x13_Dungeons_of_Greywall__Staff_Quarters_ = new Vector2(18, 13);
        
        public static readonly Vector2 _18x14_Dungeons_of_Greywall__Staff_Quarters = new Vector2(18, 14);
        public static readonly Vector2 _18x14_Dungeons_of_Greywall__Staff_Quarters_ = new Vector2(18, 14);
        
        public static readonly Vector2 _18x15_Dungeons_of_Greywall__The_Jails = new Vector2(18, 15);
        public static readonly Vector2 _18x15_Dungeons_of_Greywall__The_Jails_ = new Vector2(18, 15);
        
        /// <summary>
        /// _18x16_Dungeon holds (18, 16), and _19x16_Dungeon holds the point beside it. Both use
        /// the bare label Dungeon.
        /// </summary>
        public static readonly Vector2 _18x16_Dungeon = new Vector2(18, 16);
        public static readonly Vector2 _18x16_Dungeon_ = new Vector2(18, 16);
        
        
        //region map19
        public static readonly Vector2 _19x0_ = new Vector2(19, 0);
        /// <summary>
        /// The x = 19 group has unlabelled entries at y 0 to 3, then labelled ones at 10, 11 and 13
        /// to 16. Nothing is defined for y 4 to 9 or 12.
        /// </summary>
        public static readonly Vector2 _19x0__ = new Vector2(19, 0);
        
        public static readonly Vector2 _19x1_ = new Vector2(19, 1);
        public static readonly Vector2 _19x1__ = new Vector2(19, 1);
        
        public static readonly Vector2 _19x2_ = new Vector2(19, 2);
        public static readonly Vector2 _19x2__ = new Vector2(19, 2);
        
        public static readonly Vector2 _19x3_ = new Vector2(19, 3);
        public static readonly Vector2 _19x3__ = new Vector2(19, 3);
        
        public static readonly Vector2 _19x10_Cave = new Vector2(19, 10);
        public static readonly Vector2 _19x10_Cave_ = new Vector2(19, 10);
        
        public static readonly Vector2 _19x11_Cave = new Vector2(19, 11);
        public static readonly Vector2 _19x11_Cave_ = new Vector2(19, 11);
        
        public static readonly Vector2 _19x13_Dungeons_of_Greywall__Staff_Quarters = new Vector2(19, 13);
        public static readonly Vector2 _19x13_Dungeons_of_Greywall__Staff_Quarters_ = new Vector2(19, 13);
        
        public static readonly Vector2 _19x14_Dungeons_of_Greywall__Staff_Quarters = new Vector2(19, 14);
        public static readonly Vector2 _19x14_Dungeons_of_Greywall__Staff_Quarters_ = new Vector2(19, 14);
        
        public static readonly Vector2 _19x15_Dungeons_of_Greywall__The_Jails = new Vector2(19, 15);
        public static readonly Vector2 _19x15_Dungeons_of_Greywall__The_Jails_ = new Vector2(19, 15);
        
        public static readonly Vector2 _19x16_Dungeon = new Vector2(19, 16);
        public static readonly Vector2 _19x16_Dungeon_ = new Vector2(19, 16);
        
        
        //region map20
        public static readonly Vector2 _20x6_Amariens_Foothills = new Vector2(20, 6);
        /// <summary>
        /// Groups x = 20 and above start at y 6, not 0. new Vector2(20, 0) equals no field here,
        /// and _20x6_Amariens_Foothills is the lowest point in this group.
        /// </summary>
        public static readonly Vector2 _20x6_Amariens_Foothills_ = new Vector2(20, 6);
        
        public static readonly Vector2 _20x7_Amariens_Foothills = new Vector2(20, 7);
        public static readonly Vector2 _20x7_Amariens_Foothills_ = new Vector2(20, 7);
        
        public static readonly Vector2 _20x8_Amariens_Foothills = new Vector2(20, 8);
        public static readonly Vector2 _20x8_Amariens_Foothills_ = new Vector2(20, 8);
        
        public static readonly Vector2 _20x9_Amariens_Foothills = new Vector2(20, 9);
        public static readonly Vector2 _20x9_Amariens_Foothills_ = new Vector2(20, 9);
        
        public static readonly Vector2 _20x10_Amariens_Foothills = new Vector2(20, 10);
        public static readonly Vector2 _20x10_Amariens_Foothills_ = new Vector2(20, 10);
        
        //region map21
        public static readonly Vector2 _21x6_Amariens_Foothills = new Vector2(21, 6);
        /// <summary>
        /// Amariens_Foothills fills the block from x 20 to 25 and y 6 to 10 without gaps: thirty
        /// points, each under two names.
        /// </summary>
        public static readonly Vector2 _21x6_Amariens_Foothills_ = new Vector2(21, 6);
        
        public static readonly Vector2 _21x7_Amariens_Foothills = new Vector2(21, 7);
        public static readonly Vector2 _21x7_Amariens_Foothills_ = new Vector2(21, 7);
        
        public static readonly Vector2 _21x8_Amariens_Foothills = new Vector2(21, 8);
        public static readonly Vector2 _21x8_Amariens_Foothills_ = new Vector2(21, 8);
        
        public static readonly Vector2 _21x9_Amariens_Foothills = new Vector2(21, 9);
        public static readonly Vector2 _21x9_Amariens_Foothills_ = new Vector2(21, 9);
        
        public static readonly Vector2 _21x10_Amariens_Foothills = new Vector2(21, 10);
        public static readonly Vector2 _21x10_Amariens_Foothills_ = new Vector2(21, 10);
        
        //region map22
        public static readonly Vector2 _22x6_Amariens_Foothills = new Vector2(22, 6);
        /// <summary>
        /// _22x6_Amariens_Foothills_ repeats (22, 6). Subtracting _20x6_Amariens_Foothills gives
        /// (2, 0).
        /// </summary>
        public static readonly Vector2 _22x6_Amariens_Foothills_ = new Vector2(22, 6);
        
        public static readonly Vector2 _22x7_Amariens_Foothills = new Vector2(22, 7);
        public static readonly Vector2 _22x7_Amariens_Foothills_ = new Vector2(22, 7);
        
        public static readonly Vector2 _22x8_Amariens_Foothills = new Vector2(22, 8);
        public static readonly Vector2 _22x8_Amariens_Foothills_ = new Vector2(22, 8);
        
        public static readonly Vector2 _22x9_Amariens_Foothills = new Vector2(22, 9);
        public static readonly Vector2 _22x9_Amariens_Foothills_ = new Vector2(22, 9);
        
        public static readonly Vector2 _22x10_Amariens_Foothills = new Vector2(22, 10);
        public static readonly Vector2 _22x10_Amariens_Foothills_ = new Vector2(22, 10);
        
        //region map23
        public static readonly Vector2 _23x6_Amariens_Foothills = new Vector2(23, 6);
        /// <summary>
        /// _23x6_Amariens_Foothills_ holds (23, 6). Like the groups beside it, x = 23 has five
        /// pairs, for y 6 to 10.
        /// </summary>
        public static readonly Vector2 _23x6_Amariens_Foothills_ = new Vector2(23, 6);
        
        public static readonly Vector2 _23x7_Amariens_Foothills = new Vector2(23, 7);
        public static readonly Vector2 _23x7_Amariens_Foothills_ = new Vector2(23, 7);
        
        public static readonly Vector2 _23x8_Amariens_Foothills = new Vector2(23, 8);
        public static readonly Vector2 _23x8_Amariens_Foothills_ = new Vector2(23, 8);
        
        public static readonly Vector2 _23x9_Amariens_Foothills = new Vector2(23, 9);
        public static readonly Vector2 _23x9_Amariens_Foothills_ = new Vector2(23, 9);
        
        public static readonly Vector2 _23x10_Amariens_Foothills = new Vector2(23, 10);
        public static readonly Vector2 _23x10_Amariens_Foothills_ = new Vector2(23, 10);
        
        //region map24
        public static readonly Vector2 _24x6_Amariens_Foothills = new Vector2(24, 6);
        /// <summary>
        /// _24x6_Amariens_Foothills_ holds (24, 6). Vector2.Distance to _20x10_Amariens_Foothills
        /// is the square root of 32, about 5.66, the diagonal of the block.
        /// </summary>
        public static readonly Vector2 _24x6_Amariens_Foothills_ = new Vector2(24, 6);
        
        public static readonly Vector2 _24x7_Amariens_Foothills = new Vector2(24, 7);
        public static readonly Vector2 _24x7_Amariens_Foothills_ = new Vector2(24, 7);
        
        public static readonly Vector2 _24x8_Amariens_Foothills = new Vector2(24, 8);
        public static readonly Vector2 _24x8_Amariens_Foothills_ = new Vector2(24, 8);
        
        public static readonly Vector2 _24x9_Amariens_Foothills = new Vector2(24, 9);
        public static readonly Vector2 _24x9_Amariens_Foothills_ = new Vector2(24, 9);
        
        public static readonly Vector2 _24x10_Amariens_Foothills = new Vector2(24, 10);
        public static readonly Vector2 _24x10_Amariens_Foothills_ = new Vector2(24, 10);
        
        //region map25
        public static readonly Vector2 _25x6_Amariens_Foothills = new Vector2(25, 6);
        /// <summary>
        /// The x = 25 group repeats the y 6 to 10 pattern and adds one more entry above it at y 11.
        /// </summary>
        public static readonly Vector2 _25x6_Amariens_Foothills_ = new Vector2(25, 6);
        
        public static readonly Vector2 _25x7_Amariens_Foothills = new Vector2(25, 7);
        public static readonly Vector2 _25x7_Amariens_Foothills_ = new Vector2(25, 7);
        
        public static readonly Vector2 _25x8_Amariens_Foothills = new Vector2(25, 8);
        public static readonly Vector2 _25x8_Amariens_Foothills_ = new Vector2(25, 8);
        
        public static readonly Vector2 _25x9_Amariens_Foothills = new Vector2(25, 9);
        public static readonly Vector2 _25x9_Amariens_Foothills_ = new Vector2(25, 9);
        
        public static readonly Vector2 _25x10_Amariens_Foothills = new Vector2(25, 10);
        public static readonly Vector2 _25x10_Amariens_Foothills_ = new Vector2(25, 10);
        
        /// <summary>
        /// _25x11_test_scene holds (25, 11). Its lowercase label is part of the identifier, and its
        /// value follows the same digit rule as every other entry.
        /// </summary>
        public static readonly Vector2 _25x11_test_scene = new Vector2(25, 11);
        public static readonly Vector2 _25x11_test_scene_ = new Vector2(25, 11);
        
        
        //region map26
        public static readonly Vector2 _26x6_Dugneon3 = new Vector2(26, 6);
        /// <summary>
        /// The x = 26 group begins with Dugneon3 at y 6 and 7 and continues with Ice_Dungeon2 at y
        /// 8 to 10. The labels are used exactly as written.
        /// </summary>
        public static readonly Vector2 _26x6_Dugneon3_ = new Vector2(26, 6);
        
        public static readonly Vector2 _26x7_Dugneon3 = new Vector2(26, 7);
        public static readonly Vector2 _26x7_Dugneon3_ = new Vector2(26, 7);
        
        /// <summary>
        /// Ice_Dungeon2 covers (26, 8), (26, 9), (26, 10) and the same y values at x = 27, six
        /// points forming a two-by-three block.
        /// </summary>
        public static readonly Vector2 _26x8_Ice_Dungeon2 = new Vector2(26, 8);
        public static readonly Vector2 _26x8_Ice_Dungeon2_ = new Vector2(26, 8);
        
        public static readonly Vector2 _26x9_Ice_Dungeon2 = new Vector2(26, 9);
        public static readonly Vector2 _26x9_Ice_Dungeon2_ = new Vector2(26, 9);
        
        public static readonly Vector2 _26x10_Ice_Dungeon2 = new Vector2(26, 10);
        public static readonly Vector2 _26x10_Ice_Dungeon2_ = new Vector2(26, 10);
        
        //region map27
        public static readonly Vector2 _27x6_Dugneon3 = new Vector2(27, 6);
        /// <summary>
        /// _27x6_Dugneon3_ holds (27, 6). With _26x6_Dugneon3 it gives the step (1, 0), matching
        /// the pattern between neighbouring groups.
        /// </summary>
        public static readonly Vector2 _27x6_Dugneon3_ = new Vector2(27, 6);
        
        public static readonly Vector2 _27x7_Dugneon3 = new Vector2(27, 7);
        public static readonly Vector2 _27x7_Dugneon3_ = new Vector2(27, 7);
        
        public static readonly Vector2 _27x8_Ice_Dungeon2 = new Vector2(27, 8);
        public static readonly Vector2 _27x8_Ice_Dungeon2_ = new Vector2(27, 8);
        
        public static readonly Vector2 _27x9_Ice_Dungeon2 = new Vector2(27, 9);
        public static readonly Vector2 _27x9_Ice_Dungeon2_ = new Vector2(27, 9);
        
        /// <summary>
        /// _27x10_Ice_Dungeon2_ is the last field and holds (27, 10). 27 is the largest x in the
        /// class, so no entry has x above it.
        /// </summary>
        public static readonly Vector2 _27x10_Ice_Dungeon2 = new Vector2(27, 10);
        public static readonly Vector2 _27x10_Ice_Dungeon2_ = new Vector2(27, 10);
        
    }

}
