/*
 * Holds fixed integer ids for shops, quests and fast-travel locations as public static readonly
 * fields, grouped into nested classes of the static partial class DataLists. Each id is declared
 * twice in its group: once as a bare-number field such as _26, and once as a labelled field such
 * as _26_Haywind_Inn_, both with the same value, so callers may use either form. No method runs
 * and no field reads another. The only state is these values, set once when each nested class is
 * first initialized. Numbers are unique within a group but are not contiguous, and an id means
 * something only inside its own group.
 */
using UnityEngine;

public static partial class DataLists
{
    /// <summary>
    /// Shop ids run from 1 to 133 in 127 pairs, with gaps: no field holds 80, 119, or any value
    /// from 126 to 129. A loop from 1 to the highest id would therefore reach numbers that name no
    /// shop here. Shops is not declared partial, so these pairs are all the fields it has.
    /// </summary>
    public class Shops
    {
        /// <summary>
        /// The fields are static readonly rather than const. Their values are read from this class
        /// at run time instead of being copied into calling code at compile time. As a result, none
        /// of them can be used as a switch case label, an attribute argument or a default parameter
        /// value, since all of those need constants. C# identifiers cannot begin with a digit,
        /// which is why every name here starts with an underscore.
        /// </summary>
        public static readonly int _1= 1;
        /// <summary>
        /// Labelled twin of the field above. Nothing in the code ties the two together: each has
        /// its own initializer, so editing one value without the other makes code that uses the
        /// bare form disagree with code that uses the label. Example: a shop id of 1 matches both
        /// _1 and _1_Armor_ today. Changing only _1_Armor_ to 2 would make it equal _2 instead,
        /// while _1 still matched 1.
        /// </summary>
        public static readonly int _1_Armor_= 1;
        /// <summary>
        /// A bare-number field reads no differently from the literal it holds. The labelled field
        /// on the next line is the one that says which entry the number refers to.
        /// </summary>
        public static readonly int _2 = 2;
        public static readonly int _2_potions_= 2;
        public static readonly int _3 = 3;
        /// <summary>
        /// Identifiers allow only letters, digits and underscores. So a multi-word label like this
        /// joins its words with underscores, drops other punctuation, and ends with the trailing
        /// underscore every label in this file shares.
        /// </summary>
        public static readonly int _3_Haywind_General_Store_= 3;
        public static readonly int _4 = 4;
        public static readonly int _4_gem_shop_= 4;
        public static readonly int _5 = 5;
        public static readonly int _5_Hydrobor_Curios_= 5;
        public static readonly int _6 = 6;
        /// <summary>
        /// _6_Potions_ and _2_potions_ differ in letter case as well as in number. C# identifiers
        /// are case-sensitive, so these are two distinct fields holding 6 and 2, and the leading
        /// number is what tells them apart.
        /// </summary>
        public static readonly int _6_Potions_= 6;
        public static readonly int _7 = 7;
        public static readonly int _7_Haywind_Armorer_= 7;
        public static readonly int _8 = 8;
        public static readonly int _8_Hunter_= 8;
        public static readonly int _9 = 9;
        public static readonly int _9_Barnsys_Distillery_= 9;
        public static readonly int _10 = 10;
        public static readonly int _10_The_Brinebridge_Armorer_= 10;
        public static readonly int _11 = 11;
        public static readonly int _11_The_Broken_Cliff_Arcanist_= 11;
        public static readonly int _12 = 12;
        public static readonly int _12_Haywind_Weapons_= 12;
        public static readonly int _13 = 13;
        public static readonly int _13_Haywind_Meat_Stall_= 13;
        public static readonly int _14 = 14;
        public static readonly int _14_Haywind_Vegetable_Stall_= 14;
        public static readonly int _15 = 15;
        public static readonly int _15_Secret_Tavern_Menu_= 15;
        public static readonly int _16 = 16;
        public static readonly int _16_Dustenys_General_Appliances_= 16;
        public static readonly int _17 = 17;
        public static readonly int _17_Ironspike_Armaments_= 17;
        public static readonly int _18 = 18;
        public static readonly int _18_Hydrobor_Spells_= 18;
        public static readonly int _19 = 19;
        public static readonly int _19_Hydrobor_Equipment_= 19;
        public static readonly int _20 = 20;
        public static readonly int _20_The_Fairy_Shop_= 20;
        public static readonly int _21 = 21;
        public static readonly int _21_Katelyns_Bows_= 21;
        public static readonly int _22 = 22;
        public static readonly int _22_Mareyas_Healing_Shop_= 22;
        public static readonly int _23 = 23;
        public static readonly int _23_Haywind_Seamstress_= 23;
        public static readonly int _24 = 24;
        public static readonly int _24_Forvans_Smithy_= 24;
        public static readonly int _25 = 25;
        public static readonly int _25_Opticus_Aluminar_= 25;
        public static readonly int _26 = 26;
        public static readonly int _26_Haywind_Inn_= 26;
        public static readonly int _27 = 27;
        public static readonly int _27_Grainwater_Grocery_Store_= 27;
        public static readonly int _28 = 28;
        public static readonly int _28_Grainwater_Fish_Stall_= 28;
        public static readonly int _29 = 29;
        public static readonly int _29_Grainwater_General_Store_= 29;
        public static readonly int _30 = 30;
        public static readonly int _30_Ratcliffe_pickaxe_store_= 30;
        public static readonly int _31 = 31;
        public static readonly int _31_Ratcliffe_General_Store_= 31;
        public static readonly int _32 = 32;
        public static readonly int _32_Spruce_Shade_General_Store_= 32;
        public static readonly int _33 = 33;
        public static readonly int _33_Hydrobor_Accessories_= 33;
        public static readonly int _34 = 34;
        public static readonly int _34_Hydrobor_Spellwood_= 34;
        public static readonly int _35 = 35;
        public static readonly int _35_Ratcliffe_Swords_= 35;
        public static readonly int _36 = 36;
        public static readonly int _36_Aaron_Summervale_= 36;
        public static readonly int _37 = 37;
        public static readonly int _37_Haywind_Candle_Store_= 37;
        public static readonly int _38 = 38;
        public static readonly int _38_Fisherman_= 38;
        public static readonly int _39 = 39;
        public static readonly int _39_General_Store_= 39;
        public static readonly int _40 = 40;
        public static readonly int _40_Grainwater_Tavern_= 40;
        public static readonly int _41 = 41;
        public static readonly int _41_Alchemist_= 41;
        public static readonly int _42 = 42;
        public static readonly int _42_Leatherworker_= 42;
        public static readonly int _43 = 43;
        public static readonly int _43_Fogs_Dwindling_General_Store_= 43;
        public static readonly int _44 = 44;
        public static readonly int _44_Tavern_= 44;
        public static readonly int _45 = 45;
        public static readonly int _45_Fogs_Dwindling_Hunting_Store_= 45;
        public static readonly int _46 = 46;
        public static readonly int _46_Fogs_Dwindling_Grocery_Store_= 46;
        public static readonly int _47 = 47;
        public static readonly int _47_Fogs_Dwindling_Alchemist_= 47;
        public static readonly int _48 = 48;
        public static readonly int _48_Fogs_Dwindling_weapon_merchant_= 48;
        public static readonly int _49 = 49;
        public static readonly int _49_Healer_= 49;
        public static readonly int _50 = 50;
        public static readonly int _50_Silverhair_Bows_= 50;
        public static readonly int _51 = 51;
        public static readonly int _51_Haywind_Potion_Store_= 51;
        public static readonly int _52 = 52;
        public static readonly int _52_Haywind_Jewelry_Store_= 52;
        public static readonly int _53 = 53;
        public static readonly int _53_Scavenger_= 53;
        public static readonly int _54 = 54;
        public static readonly int _54_Furniture_test_shop_= 54;
        public static readonly int _55 = 55;
        public static readonly int _55_Haywind_Furniture_Store_= 55;
        public static readonly int _56 = 56;
        public static readonly int _56_Timberwell_Tavern_= 56;
        public static readonly int _57 = 57;
        public static readonly int _57_Traveling_Mage_= 57;
        public static readonly int _58 = 58;
        public static readonly int _58_Marcus_the_Fence_= 58;
        public static readonly int _59 = 59;
        public static readonly int _59_Elias_Deadbolt_= 59;
        public static readonly int _60 = 60;
        public static readonly int _60_Beggars_Way_Weapons_Store_= 60;
        public static readonly int _61 = 61;
        public static readonly int _61_Thornhill_Food_Stall_= 61;
        public static readonly int _62 = 62;
        public static readonly int _62_Thornhill_Potion_Store_= 62;
        public static readonly int _63 = 63;
        public static readonly int _63_Thornhill_Tailor_= 63;
        public static readonly int _64 = 64;
        public static readonly int _64_Ratcliffe_Charms_Peddler_= 64;
        public static readonly int _65 = 65;
        /// <summary>
        /// Ids 65 to 76 form a consecutive block whose labels all end in _Trainer_. A second block,
        /// 107 to 118, repeats the same twelve skills in the same order under another town prefix,
        /// so matching entries differ by exactly 42 (65 to 107, 76 to 118). Nothing in the code
        /// computes one block from the other; the offset is only a pattern in the literal values.
        /// </summary>
        public static readonly int _65_Haywind_Mining_Trainer_= 65;
        public static readonly int _66 = 66;
        public static readonly int _66_Haywind_Fishing_Trainer_= 66;
        public static readonly int _67 = 67;
        public static readonly int _67_Haywind_Woodsmanship_Trainer_= 67;
        public static readonly int _68 = 68;
        public static readonly int _68_Haywind_Alchemy_Trainer_= 68;
        public static readonly int _69 = 69;
        public static readonly int _69_Haywind_Smithing_Trainer_= 69;
        public static readonly int _70 = 70;
        public static readonly int _70_Haywind_Sorcery_Trainer_= 70;
        public static readonly int _71 = 71;
        public static readonly int _71_Haywind_Crafting_Trainer_= 71;
        public static readonly int _72 = 72;
        public static readonly int _72_Haywind_Attack_Trainer_= 72;
        public static readonly int _73 = 73;
        public static readonly int _73_Haywind_Defence_Trainer_= 73;
        public static readonly int _74 = 74;
        public static readonly int _74_Haywind_Cooking_Trainer_= 74;
        public static readonly int _75 = 75;
        public static readonly int _75_Haywind_Archery_Trainer_= 75;
        public static readonly int _76 = 76;
        public static readonly int _76_Haywind_Tailoring_Trainer_= 76;
        public static readonly int _77 = 77;
        public static readonly int _77_Thornhill_Preservation_Society_= 77;
        public static readonly int _78 = 78;
        public static readonly int _78_Shearston_Estate_= 78;
        public static readonly int _79 = 79;
        public static readonly int _79_Aurfield_Fish_Stall_= 79;
        /// <summary>
        /// The sequence jumps from 79 to 81 here. No Shops field has the value 80, so
        /// reverse-looking up 80 in this class finds no name.
        /// </summary>
        public static readonly int _81 = 81;
        public static readonly int _81_Prowlers_Thicket_General_Store_= 81;
        public static readonly int _82 = 82;
        public static readonly int _82_Prowlers_Thicket_Woodcutting_Supplies_= 82;
        public static readonly int _83 = 83;
        public static readonly int _83_Thornbark_Sawmill_= 83;
        public static readonly int _84 = 84;
        public static readonly int _84_Harshwind_Hunting_= 84;
        public static readonly int _85 = 85;
        public static readonly int _85_Thor_Ganesh_the_Shaman_= 85;
        public static readonly int _86 = 86;
        public static readonly int _86_Mirandas_Tonics_= 86;
        public static readonly int _87 = 87;
        public static readonly int _87_Fish_Shop_= 87;
        public static readonly int _88 = 88;
        public static readonly int _88_Jewelry_Shop_= 88;
        public static readonly int _89 = 89;
        public static readonly int _89_Weapons_Shop_= 89;
        public static readonly int _90 = 90;
        public static readonly int _90_Meat_Shop_= 90;
        public static readonly int _91 = 91;
        public static readonly int _91_Lumberjack_Shop_= 91;
        public static readonly int _92 = 92;
        public static readonly int _92_Farmer_Shop_= 92;
        public static readonly int _93 = 93;
        public static readonly int _93_Blacksmith_Shop_= 93;
        public static readonly int _94 = 94;
        /// <summary>
        /// This label's text matches _92_Farmer_Shop_, but it holds 94. Only the leading number
        /// keeps the two identifiers, and the ids they stand for, apart.
        /// </summary>
        public static readonly int _94_Farmer_Shop_= 94;
        public static readonly int _95 = 95;
        public static readonly int _95_Carpenter_Shop_= 95;
        public static readonly int _96 = 96;
        public static readonly int _96_Apothecary_Shop_= 96;
        public static readonly int _97 = 97;
        public static readonly int _97_Fisherman_Shop_= 97;
        public static readonly int _98 = 98;
        public static readonly int _98_Water_Shop_= 98;
        public static readonly int _99 = 99;
        public static readonly int _99_Unforgettable_Festival_Prizes_= 99;
        public static readonly int _100 = 100;
        public static readonly int _100_Festival_Meat_Vendor_= 100;
        public static readonly int _101 = 101;
        public static readonly int _101_Festival_Jewelry_Vendor_= 101;
        public static readonly int _102 = 102;
        public static readonly int _102_Metal_scrap_shop_= 102;
        public static readonly int _103 = 103;
        public static readonly int _103_Carpentry_scrap_shop_= 103;
        public static readonly int _104 = 104;
        public static readonly int _104_Fabric_scrap_shop_= 104;
        public static readonly int _105 = 105;
        public static readonly int _105_Trinkets_scrap_shop_= 105;
        public static readonly int _106 = 106;
        public static readonly int _106_Agathe_the_Real_Witch_= 106;
        public static readonly int _107 = 107;
        /// <summary>
        /// First entry of the second trainer block. Its label's skill matches the one at 65, and
        /// the value is that id plus 42.
        /// </summary>
        public static readonly int _107_Thornhill_Mining_Trainer_= 107;
        public static readonly int _108 = 108;
        public static readonly int _108_Thornhill_Fishing_Trainer_= 108;
        public static readonly int _109 = 109;
        public static readonly int _109_Thornhill_Woodsmanship_Trainer_= 109;
        public static readonly int _110 = 110;
        public static readonly int _110_Thornhill_Alchemy_Trainer_= 110;
        public static readonly int _111 = 111;
        public static readonly int _111_Thornhill_Smithing_Trainer_= 111;
        public static readonly int _112 = 112;
        public static readonly int _112_Thornhill_Sorcery_Trainer_= 112;
        public static readonly int _113 = 113;
        public static readonly int _113_Thornhill_Crafting_Trainer_= 113;
        public static readonly int _114 = 114;
        public static readonly int _114_Thornhill_Attack_Trainer_= 114;
        public static readonly int _115 = 115;
        public static readonly int _115_Thornhill_Defence_Trainer_= 115;
        public static readonly int _116 = 116;
        public static readonly int _116_Thornhill_Cooking_Trainer_= 116;
        public static readonly int _117 = 117;
        public static readonly int _117_Thornhill_Archery_Trainer_= 117;
        public static readonly int _118 = 118;
        public static readonly int _118_Thornhill_Tailoring_Trainer_= 118;
        /// <summary>
        /// After 118 the next shop id is 120; no field in Shops holds 119.
        /// </summary>
        public static readonly int _120 = 120;
        public static readonly int _120_Ogretown_weapon_store_= 120;
        public static readonly int _121 = 121;
        public static readonly int _121_Ogretown_armor_store_= 121;
        public static readonly int _122 = 122;
        public static readonly int _122_Ogretown_General_Store_= 122;
        public static readonly int _123 = 123;
        public static readonly int _123_Ogretown_alchemy_store_= 123;
        public static readonly int _124 = 124;
        public static readonly int _124_Ogretown_magic_store_= 124;
        public static readonly int _125 = 125;
        public static readonly int _125_Ogretown_jewelry_store_= 125;
        /// <summary>
        /// Ids 126 through 129 are skipped. The next two pairs both use the label Library, with
        /// values 130 and 131. Code that matched on label text alone could not tell them apart; the
        /// number is the part that differs.
        /// </summary>
        public static readonly int _130 = 130;
        public static readonly int _130_Library_= 130;
        public static readonly int _131 = 131;
        public static readonly int _131_Library_= 131;
        public static readonly int _132 = 132;
        public static readonly int _132_ogry_assault_armorer_= 132;
        public static readonly int _133 = 133;
        /// <summary>
        /// Last Shops entry, so 133 is the highest shop id declared in this class. Following the
        /// pattern, any addition would need a new number and both a bare and a labelled field with
        /// equal values.
        /// </summary>
        public static readonly int _133_ogry_town_blacksmith_ = 133;
    }

    /// <summary>
    /// Quest ids follow the same doubled-field pattern as Shops but use a separate number space.
    /// Quests._1 and Shops._1 are equal ints that refer to different things, and passing one where
    /// the other is expected compiles without error because both are plain int. The ids span 1 to
    /// 113 across 101 pairs.
    /// </summary>
    public class Quests
    {
        /// <summary>
        /// As in Shops, the bare and labelled fields of each pair are independent initializers that
        /// must be kept equal by hand.
        /// </summary>
        public static readonly int _1 = 1;
        public static readonly int _1_Gathering_Power_= 1;
        public static readonly int _2 = 2;
        public static readonly int _2_Sweet_Dreams_= 2;
        public static readonly int _3 = 3;
        public static readonly int _3_Mages_Apprentice_= 3;
        public static readonly int _4 = 4;
        public static readonly int _4_Acorny_Adventure_= 4;
        public static readonly int _5 = 5;
        public static readonly int _5_Sightless_Seamstress_= 5;
        public static readonly int _6 = 6;
        public static readonly int _6_Swordly_Distractions_= 6;
        public static readonly int _7 = 7;
        public static readonly int _7_Thrungvar_= 7;
        public static readonly int _8 = 8;
        public static readonly int _8_An_Unorthodox_Culling_= 8;
        public static readonly int _9 = 9;
        public static readonly int _9_Chef_in_Trouble_= 9;
        public static readonly int _10 = 10;
        public static readonly int _10_Whiskey_Pressures_= 10;
        public static readonly int _11 = 11;
        public static readonly int _11_Not_Just_Any_Oil_= 11;
        public static readonly int _12 = 12;
        public static readonly int _12_Gardening_Hazard_= 12;
        public static readonly int _13 = 13;
        public static readonly int _13_Trouble_Focusing_= 13;
        public static readonly int _14 = 14;
        public static readonly int _14_Ancient_Secrets_= 14;
        public static readonly int _15 = 15;
        public static readonly int _15_Peering_Beyond_the_Curtain_= 15;
        public static readonly int _16 = 16;
        public static readonly int _16_Love_Hurts_literally_= 16;
        public static readonly int _17 = 17;
        public static readonly int _17_Pest_Control_= 17;
        public static readonly int _18 = 18;
        public static readonly int _18_Secret_Weapons_for_the_Guard_= 18;
        public static readonly int _19 = 19;
        public static readonly int _19_Seasoned_to_Taste_= 19;
        /// <summary>
        /// No quest id 20 is declared; numbering continues at 21.
        /// </summary>
        public static readonly int _21 = 21;
        public static readonly int _21_To_Feed_the_Beast_= 21;
        public static readonly int _22 = 22;
        public static readonly int _22_An_Honorable_Death_= 22;
        public static readonly int _23 = 23;
        public static readonly int _23_Courier_for_Hire_= 23;
        public static readonly int _24 = 24;
        public static readonly int _24_Wolfslayer_= 24;
        public static readonly int _25 = 25;
        public static readonly int _25_Wont_be_home_in_thyme_for_dinner_= 25;
        public static readonly int _26 = 26;
        public static readonly int _26_Grave_Mistake_= 26;
        public static readonly int _27 = 27;
        public static readonly int _27_Failure_to_Communicate_= 27;
        public static readonly int _28 = 28;
        public static readonly int _28_Troll_Arena_= 28;
        public static readonly int _29 = 29;
        public static readonly int _29_Something_Fishy_= 29;
        public static readonly int _30 = 30;
        public static readonly int _30_Soylent_Stew_= 30;
        public static readonly int _31 = 31;
        public static readonly int _31_Misjudged_Grudge_= 31;
       
        /// <summary>
        /// After 31 the ids resume at 40, so 32 through 39 have no fields. The blank line above
        /// sits at that break.
        /// </summary>
        public static readonly int _40 = 40;
        public static readonly int _40_An_Honest_Days_Work_= 40;
        public static readonly int _41 = 41;
        public static readonly int _41_libraryquest_= 41;
        /// <summary>
        /// No field holds 42; the sequence goes from 41 straight to 43.
        /// </summary>
        public static readonly int _43 = 43;
        public static readonly int _43_Your_Honey_Not_My_Honey_= 43;
        public static readonly int _44 = 44;
        public static readonly int _44_Swamp_quest_= 44;
        public static readonly int _45 = 45;
        public static readonly int _45_Aesuanflowers_quest_= 45;
        public static readonly int _46 = 46;
        /// <summary>
        /// _46_Unorthodox_Culling_ and _8_An_Unorthodox_Culling_ have nearly the same label but
        /// hold 46 and 8, so they are separate quest ids. Choose between them by number.
        /// </summary>
        public static readonly int _46_Unorthodox_Culling_= 46;
        public static readonly int _47 = 47;
        public static readonly int _47_Mareyas_Herbs_= 47;
        public static readonly int _48 = 48;
        public static readonly int _48_Haywind_Huntoff_= 48;
        public static readonly int _49 = 49;
        public static readonly int _49_lumberjack_= 49;
        public static readonly int _50 = 50;
        public static readonly int _50_Debt_Evasion_= 50;
        /// <summary>
        /// 51 is skipped; the id after 50 is 52.
        /// </summary>
        public static readonly int _52 = 52;
        public static readonly int _52_Caretakers_Demise_= 52;
        public static readonly int _53 = 53;
        public static readonly int _53_Something_Suspicious_= 53;
        public static readonly int _54 = 54;
        public static readonly int _54_The_Ghost_of_Greywall_= 54;
        public static readonly int _55 = 55;
        public static readonly int _55_In_Search_of_a_Bride_= 55;
        public static readonly int _56 = 56;
        public static readonly int _56_Concerning_Lords_and_Ladies_= 56;
        public static readonly int _57 = 57;
        public static readonly int _57_Copper_Capitalism_= 57;
        public static readonly int _58 = 58;
        public static readonly int _58_A_Charitable_Feast_= 58;
        public static readonly int _59 = 59;
        public static readonly int _59_Hunting_for_Perfection_= 59;
        public static readonly int _60 = 60;
        public static readonly int _60_Awoken_in_Fury_= 60;
        public static readonly int _61 = 61;
        public static readonly int _61_Skinning_the_Forests_Heart_= 61;
        public static readonly int _62 = 62;
        public static readonly int _62_The_Bandit_Spies_= 62;
        public static readonly int _63 = 63;
        public static readonly int _63_Cleaning_House_= 63;
        public static readonly int _64 = 64;
        public static readonly int _64_Village_Takeover_= 64;
        public static readonly int _65 = 65;
        /// <summary>
        /// Ids 65 to 68 all start their labels with Debt_Evasion, as _50_Debt_Evasion_ does, but
        /// each is its own number. The shared prefix groups nothing in the code, because these are
        /// independent fields with no common container.
        /// </summary>
        public static readonly int _65_Debt_Evasion_Matilda_Cornish_= 65;
        public static readonly int _66 = 66;
        public static readonly int _66_Debt_Evasion_Robert_Riley_= 66;
        public static readonly int _67 = 67;
        public static readonly int _67_Debt_Evasion_Beatrice_Brier_= 67;
        public static readonly int _68 = 68;
        public static readonly int _68_Debt_Evasion_Gilbert_Sletnes_= 68;
        /// <summary>
        /// No field holds 69; quest ids resume at 70 and then run without gaps to 113.
        /// </summary>
        public static readonly int _70 = 70;
        public static readonly int _70_Reckoning_of_the_Silvermirror_Witch_= 70;
        public static readonly int _71 = 71;
        public static readonly int _71_In_Need_of_a_Weapon_Most_Foul_= 71;
        public static readonly int _72 = 72;
        public static readonly int _72_Reunion_of_Fire_and_Death_= 72;
        public static readonly int _73 = 73;
        public static readonly int _73_Rude_Awakening_= 73;
        public static readonly int _74 = 74;
        public static readonly int _74_Old_Stones_of_Magic_= 74;
        public static readonly int _75 = 75;
        public static readonly int _75_Bearer_of_Bad_News_= 75;
        public static readonly int _76 = 76;
        public static readonly int _76_A_Necromancers_Housecleaning_= 76;
        public static readonly int _77 = 77;
        public static readonly int _77_The_Snail_Hunter_= 77;
        /// <summary>
        /// _78_Snail_Hunter_ and _77_The_Snail_Hunter_ are separate ids, 78 and 77, despite their
        /// similar labels.
        /// </summary>
        public static readonly int _78 = 78;
        public static readonly int _78_Snail_Hunter_= 78;
        public static readonly int _79 = 79;
        public static readonly int _79_Natures_Friend_= 79;
        public static readonly int _80 = 80;
        public static readonly int _80_Freewill_Amulet_= 80;
        public static readonly int _81 = 81;
        public static readonly int _81_A_Swamp_Cure_= 81;
        public static readonly int _82 = 82;
        public static readonly int _82_Snake_Hunter_= 82;
        public static readonly int _83 = 83;
        public static readonly int _83_Bear_Hunter_= 83;
        public static readonly int _84 = 84;
        public static readonly int _84_Mountain_Rescue_= 84;
        public static readonly int _85 = 85;
        public static readonly int _85_The_Foreign_Raider_= 85;
        public static readonly int _86 = 86;
        public static readonly int _86_Double_the_Trouble_= 86;
        public static readonly int _87 = 87;
        public static readonly int _87_Plague_Doctors_Apprentice_= 87;
        public static readonly int _88 = 88;
        public static readonly int _88_A_Historical_Undertaking_= 88;
        public static readonly int _89 = 89;
        public static readonly int _89_The_Prize_Fish_= 89;
        public static readonly int _90 = 90;
        public static readonly int _90_Waterway_Tradesmen_= 90;
        public static readonly int _91 = 91;
        public static readonly int _91_The_River_Pirates_= 91;
        public static readonly int _92 = 92;
        public static readonly int _92_Dead_Fishermen_Tell_Tall_Tales_= 92;
        public static readonly int _93 = 93;
        public static readonly int _93_AuroraTroutPt2_= 93;
        public static readonly int _94 = 94;
        public static readonly int _94_Antique_Wheels_= 94;
        public static readonly int _95 = 95;
        public static readonly int _95_Historical_Undertaking_the_II_= 95;
        public static readonly int _96 = 96;
        public static readonly int _96_Battle_of_the_Shearston_Estate_= 96;
        public static readonly int _97 = 97;
        public static readonly int _97_Echoes_of_Suffering_= 97;
        public static readonly int _98 = 98;
        public static readonly int _98_Puppet_Hideout_Quest_= 98;
        public static readonly int _99 = 99;
        public static readonly int _99_Logging_Issues_= 99;
        public static readonly int _100 = 100;
        public static readonly int _100_The_Smiths_Helper_= 100;
        public static readonly int _101 = 101;
        public static readonly int _101_A_Daring_Rescue_= 101;
        public static readonly int _102 = 102;
        public static readonly int _102_Stable_Foods_= 102;
        public static readonly int _103 = 103;
        public static readonly int _103_Pumpkin_Pandemonium_= 103;
        public static readonly int _104 = 104;
        public static readonly int _104_The_Great_Harvest_Melee_= 104;
        public static readonly int _105 = 105;
        public static readonly int _105_A_Dangerous_Brew_= 105;
        public static readonly int _106 = 106;
        public static readonly int _106_Reforging_the_Dreamguard_Platearmor_= 106;
        public static readonly int _107 = 107;
        public static readonly int _107_Garden_of_the_Witches_= 107;
        public static readonly int _108 = 108;
        public static readonly int _108_Tribulations_of_Higher_Education_= 108;
        public static readonly int _109 = 109;
        public static readonly int _109_A_Historical_Undertaking_III_= 109;
        public static readonly int _110 = 110;
        public static readonly int _110_Prison_Break_= 110;
        public static readonly int _111 = 111;
        public static readonly int _111_Assault_on_the_Bandit_Fortress_= 111;
        public static readonly int _112 = 112;
        public static readonly int _112_Ogry_assault_= 112;
        /// <summary>
        /// Last Quests entry, so 113 is the highest quest id declared in this class.
        /// </summary>
        public static readonly int _113 = 113;
        public static readonly int _113_Journey_into_the_Mountains_= 113;
      
    }
    /// <summary>
    /// Fast-travel ids are the only group here with no gaps. They run from 1 through 12, each with
    /// a bare and a labelled field, so every value in that range names a declared location. Like
    /// the other groups they are plain ints in their own number space: FastTravelLocations._9 and
    /// Shops._9 are both 9 but name unrelated entries.
    /// </summary>
    public class FastTravelLocations
    {
        /// <summary>
        /// Same pairing rule as the other groups: the bare and labelled field for each location
        /// must hold the same value, or the two spellings will point at different locations.
        /// </summary>
        public static readonly int _1 = 1;
        public static readonly int _1_Timberwell_Village_= 1;
        public static readonly int _2 = 2;
        public static readonly int _2_Grainwater_Village_= 2;
        public static readonly int _3 = 3;
        public static readonly int _3_Ratcliffe_Village_= 3;
        public static readonly int _4 = 4;
        public static readonly int _4_North_Haywind_Stables_= 4;
        public static readonly int _5 = 5;
        public static readonly int _5_West_Haywind_Militia_Camp_= 5;
        public static readonly int _6 = 6;
        public static readonly int _6_Fogs_Dwindling_Mistywood_= 6;
        public static readonly int _7 = 7;
        public static readonly int _7_Thornhill_Gates_South_= 7;
        public static readonly int _8 = 8;
        public static readonly int _8_Thornhill_Gates_East_= 8;
        public static readonly int _9 = 9;
        public static readonly int _9_Ogrytown_= 9;
        public static readonly int _10 = 10;
        public static readonly int _10_Ogrytown_farms_= 10;
        public static readonly int _11 = 11;
        public static readonly int _11_Ogrytown_fishing_spot_= 11;
        public static readonly int _12 = 12;
        /// <summary>
        /// Last fast-travel entry; 12 is the highest location id, and the pairs form the unbroken
        /// range 1 to 12.
        /// </summary>
        public static readonly int _12_Ogrytown_river_town_ = 12;
    }

    public partial class Harvestables
    {
    }
}
