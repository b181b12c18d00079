public static partial class DataLists
{
    public partial class Harvestables
    {
        /// <summary>
        /// Every value here is declared twice, once under a bare number name and once under the
        /// same number with a label suffix, and every pair in this class holds the same int. Either
        /// name can be used, and the two compare equal. A renumbered entry needs both of its fields
        /// changed together, or code that reads the other name will get a different value.
        /// </summary>
        public static readonly int _1 = 1;
        /// <summary>
        /// These are static readonly fields, not const. Their values are set when the type is first
        /// initialized. Other assemblies read them at run time instead of copying them in at
        /// compile time. They also cannot be used as switch case labels or attribute arguments,
        /// which need true constants.
        /// </summary>
        public static readonly int _1_Spruce_ = 1;
        public static readonly int _2 = 2;
        public static readonly int _2_Copper_Ore_ = 2;
        public static readonly int _3 = 3;
        public static readonly int _3_Iron_Ore_ = 3;
        /// <summary>
        /// The numbers do not form an unbroken run. Four and five are skipped here, and later
        /// seven, eight, sixteen, seventeen, twenty-nine and eighty-nine through ninety-nine are
        /// also absent. Code that loops from the lowest to the highest value will meet numbers with
        /// no field here. Looking up the numbers actually declared avoids that.
        /// </summary>
        public static readonly int _6 = 6;
        public static readonly int _6_Oak_ = 6;
        public static readonly int _9 = 9;
        public static readonly int _9_Wild_Goopy_ = 9;
        public static readonly int _10 = 10;
        public static readonly int _10_Barley_ = 10;
        public static readonly int _11 = 11;
        public static readonly int _11_Redberries_ = 11;
        public static readonly int _12 = 12;
        public static readonly int _12_Pebble_Sturgeon_ = 12;
        public static readonly int _13 = 13;
        public static readonly int _13_Arcane_Everbloom_ = 13;
        public static readonly int _14 = 14;
        public static readonly int _14_Mageflower_ = 14;
        public static readonly int _15 = 15;
        public static readonly int _15_Blueberries_ = 15;
        /// <summary>
        /// Entries are listed in rising numeric order. Each field's value matches the number in its
        /// name, so `_28_Horsetail_Reed_Bass_` is 28. A new entry should take a number not already
        /// used in this class, so that it does not collide with an existing pair.
        /// </summary>
        public static readonly int _18 = 18;
        public static readonly int _18_Dust_ = 18;
        public static readonly int _19 = 19;
        public static readonly int _19_Coal_ = 19;
        public static readonly int _20 = 20;
        public static readonly int _20_Cavern_Puffball_ = 20;
        public static readonly int _21 = 21;
        public static readonly int _21_Charcoal_Snapper_ = 21;
        public static readonly int _22 = 22;
        public static readonly int _22_Sandstone_Grouper_ = 22;
        public static readonly int _23 = 23;
        public static readonly int _23_Fuchsia_Perch_ = 23;
        public static readonly int _24 = 24;
        public static readonly int _24_Goblin_Shad_ = 24;
        public static readonly int _25 = 25;
        public static readonly int _25_Obsidian_Walleye_ = 25;
        public static readonly int _26 = 26;
        public static readonly int _26_Betta_Iotachi_ = 26;
        public static readonly int _27 = 27;
        public static readonly int _27_Rock_Lobster_ = 27;
        public static readonly int _28 = 28;
        public static readonly int _28_Horsetail_Reed_Bass_ = 28;
        /// <summary>
        /// Twenty-nine is skipped between this pair and the previous one. Thirty follows
        /// twenty-eight directly in the listing.
        /// </summary>
        public static readonly int _30 = 30;
        public static readonly int _30_Heartbell_Vine_ = 30;
        public static readonly int _31 = 31;
        public static readonly int _31_Bloodpetal_Rose_ = 31;
        public static readonly int _32 = 32;
        public static readonly int _32_Lakesberry_ = 32;
        public static readonly int _33 = 33;
        public static readonly int _33_Silvermirror_Iris_ = 33;
        public static readonly int _34 = 34;
        public static readonly int _34_Sorcerers_Weed_ = 34;
        public static readonly int _35 = 35;
        public static readonly int _35_Red_Nymph_ = 35;
        public static readonly int _36 = 36;
        public static readonly int _36_Noblerose_ = 36;
        public static readonly int _37 = 37;
        public static readonly int _37_Ancients_Tears_ = 37;
        public static readonly int _38 = 38;
        public static readonly int _38_Dandelions_ = 38;
        public static readonly int _39 = 39;
        public static readonly int _39_Dawnflame_Ivy_ = 39;
        public static readonly int _40 = 40;
        public static readonly int _40_Nights_Bloom_ = 40;
        public static readonly int _41 = 41;
        public static readonly int _41_Falls_Hydrangea_ = 41;
        public static readonly int _42 = 42;
        public static readonly int _42_Wights_Pearls_ = 42;
        public static readonly int _43 = 43;
        public static readonly int _43_Skyfall_Orchid_ = 43;
        public static readonly int _44 = 44;
        public static readonly int _44_Voidlight_Tendril_ = 44;
        public static readonly int _45 = 45;
        public static readonly int _45_Autumnleaf_Lily_ = 45;
        public static readonly int _46 = 46;
        public static readonly int _46_Cloud_Yarrow_ = 46;
        public static readonly int _47 = 47;
        public static readonly int _47_Spellspore_Cap_ = 47;
        public static readonly int _48 = 48;
        public static readonly int _48_Sorrowleaf_ = 48;
        public static readonly int _49 = 49;
        public static readonly int _49_Dreamylion_ = 49;
        public static readonly int _50 = 50;
        public static readonly int _50_Haniflower_ = 50;
        public static readonly int _51 = 51;
        public static readonly int _51_Royal_Daisy_ = 51;
        public static readonly int _52 = 52;
        public static readonly int _52_Shyflower_Orchid_ = 52;
        public static readonly int _53 = 53;
        public static readonly int _53_Drakefire_Root_ = 53;
        public static readonly int _54 = 54;
        public static readonly int _54_Golden_Sunflower_ = 54;
        /// <summary>
        /// From 100 to 111 the suffixes follow a regular pattern of three each for fish, tree, Ore
        /// and herb. The values are consecutive, so `_100_mountain_fish1_` is 100,
        /// `_103_mountain_tree1_` is 103, `_106_mountain_Ore1_` is 106 and `_109_mountain_herb1_`
        /// is 109. The start of each group of three is 100 plus three times its position: 100, 103,
        /// 106, 109.
        /// </summary>
        public static readonly int _55 = 55;
        public static readonly int _55_Poppy_of_the_Fallen_ = 55;
        public static readonly int _56 = 56;
        public static readonly int _56_Deepforest_Daisy_ = 56;
        public static readonly int _57 = 57;
        public static readonly int _57_Queens_Lily_ = 57;
        public static readonly int _58 = 58;
        public static readonly int _58_Sunflower_ = 58;
        public static readonly int _59 = 59;
        public static readonly int _59_Evenings_Cup_ = 59;
        public static readonly int _60 = 60;
        public static readonly int _60_Golden_Tulip_ = 60;
        public static readonly int _61 = 61;
        public static readonly int _61_Eggplants_ = 61;
        public static readonly int _62 = 62;
        public static readonly int _62_Chili_Peppers_ = 62;
        public static readonly int _63 = 63;
        public static readonly int _63_Corn_ = 63;
        public static readonly int _64 = 64;
        public static readonly int _64_Carrots_ = 64;
        public static readonly int _65 = 65;
        public static readonly int _65_Radishes_ = 65;
        public static readonly int _66 = 66;
        public static readonly int _66_Pumpkins_ = 66;
        public static readonly int _67 = 67;
        public static readonly int _67_Northwind_Cotton_ = 67;
        public static readonly int _68 = 68;
        public static readonly int _68_Arakite_Ore_ = 68;
        public static readonly int _69 = 69;
        public static readonly int _69_Potatoes_ = 69;
        public static readonly int _70 = 70;
        public static readonly int _70_Cabbage_ = 70;
        public static readonly int _71 = 71;
        public static readonly int _71_Nest_ = 71;
        public static readonly int _72 = 72;
        /// <summary>
        /// The suffix here mixes casing in one word, unlike the underscore-separated labels around
        /// it. The field is referred to by exactly this spelling.
        /// </summary>
        public static readonly int _72_MinigameOre_ = 72;
        public static readonly int _73 = 73;
        public static readonly int _73_Sweetgrass_ = 73;
        public static readonly int _74 = 74;
        public static readonly int _74_Soothing_Mallow_ = 74;
        public static readonly int _75 = 75;
        public static readonly int _75_Aurora_Trout_ = 75;
        public static readonly int _76 = 76;
        public static readonly int _76_Waspheart_Iris_ = 76;
        public static readonly int _77 = 77;
        public static readonly int _77_Glowing_Willow_ = 77;
        public static readonly int _78 = 78;
        public static readonly int _78_Firestick_Plant_ = 78;
        public static readonly int _79 = 79;
        public static readonly int _79_Wildsfir_ = 79;
        public static readonly int _80 = 80;
        public static readonly int _80_Sunburst_Marlin_ = 80;
        public static readonly int _81 = 81;
        public static readonly int _81_Puppet_Flower_ = 81;
        public static readonly int _82 = 82;
        public static readonly int _82_Spider_Egg_ = 82;
        public static readonly int _83 = 83;
        public static readonly int _83_Gravelstem_Whiteflower_ = 83;
        public static readonly int _84 = 84;
        public static readonly int _84_Marshland_Feather_Reed_ = 84;
        public static readonly int _85 = 85;
        public static readonly int _85_Darkmire_Damp_Root_ = 85;
        public static readonly int _86 = 86;
        public static readonly int _86_Ore_Cluster_ = 86;
        public static readonly int _87 = 87;
        public static readonly int _87_Wildgrowth_ = 87;
        public static readonly int _88 = 88;
        public static readonly int _88_Black_Stone_ = 88;
        /// <summary>
        /// The value jumps from 88 to 100 at this point. Nothing is declared for 89 through 99.
        /// </summary>
        public static readonly int _100 = 100;
        public static readonly int _100_mountain_fish1_ = 100;
        public static readonly int _101 = 101;
        public static readonly int _101_mountain_fish2_ = 101;
        public static readonly int _102 = 102;
        public static readonly int _102_mountain_fish3_ = 102;
        public static readonly int _103 = 103;
        public static readonly int _103_mountain_tree1_ = 103;
        public static readonly int _104 = 104;
        public static readonly int _104_mountain_tree2_ = 104;
        public static readonly int _105 = 105;
        public static readonly int _105_mountain_tree3_ = 105;
        public static readonly int _106 = 106;
        public static readonly int _106_mountain_Ore1_ = 106;
        public static readonly int _107 = 107;
        public static readonly int _107_mountain_Ore2_ = 107;
        public static readonly int _108 = 108;
        public static readonly int _108_mountain_Ore3_ = 108;
        public static readonly int _109 = 109;
        public static readonly int _109_mountain_herb1_ = 109;
        public static readonly int _110 = 110;
        public static readonly int _110_mountain_herb2_ = 110;
        public static readonly int _111 = 111;
        public static readonly int _111_mountain_herb3_ = 111;
        /// <summary>
        /// Rye takes 112, the next number after the mountain block, rather than filling one of the
        /// earlier gaps. It is the highest value declared in this class.
        /// </summary>
        public static readonly int _112 = 112;
        public static readonly int _112_Rye_ = 112;
    }

    public partial class Items
    {
        /// <summary>
        /// The parameterless constructor runs no statements, so an instance gets only default field
        /// values plus any initializers. The enclosing class is static, but this nested class is
        /// not. It can still be created with `new DataLists.Items()`, which this public constructor
        /// allows.
        /// </summary>
        public Items()
        {
        }
    }

}
