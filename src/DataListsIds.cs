public static partial class DataLists
{
	public partial class Items
	{
		/// <summary>
		/// Every nested class here is partial, so its members merge with any other declaration of
		/// the same class. An id named after its own value keeps that number as its name, with a
		/// leading underscore because a C# identifier can't start with a digit.
		/// </summary>
		public static readonly int _9075 = 9075;
		public static readonly int _9076 = 9076;
		public static readonly int _9109 = 9109;
		/// <summary>
		/// The ids are static readonly rather than const, so they are read at run time. As a result
		/// they can't serve as switch case labels or attribute arguments, and callers see a changed
		/// value without being recompiled.
		/// </summary>
		public static readonly int Coins = 131;
		/// <summary>
		/// These two are aliases: potato and logOakLog take their value from other Items ids rather
		/// than from a literal.
		/// </summary>
		public static readonly int potato = _283_Potato_;
		public static readonly int logOakLog = _62_Oak_Log_;
		/// <summary>
		/// The named Items ids run consecutively from 9402, and Interactable carries the run on at
		/// 9417.
		/// </summary>
		public static readonly int crownPoints = 9402;
		public static readonly int backpack_upgrader_paper = 9403;
		public static readonly int cheese_wedge = 9404;
		public static readonly int cotton_yarn = 9405;
		public static readonly int enriched_renison_storyleaf_herb = 9406;
		public static readonly int pure_chemicalus_herb__attack = 9407;
		public static readonly int pure_chemicalus_herb__prayer = 9408;
		public static readonly int pure_lireaf_herb__strength = 9409;
		public static readonly int pure_lireaf_herb__super_strength = 9410;
		public static readonly int redberry = 9411;
		public static readonly int renison_antiberry = 9412;
		public static readonly int ornate_rod = 9413;
		public static readonly int amulet_of_chemistry = 9414;
		public static readonly int amulet_of_strength = 9415;
		public static readonly int amulet_of_spirits = 9416;
	}

	public partial class Interactable
	{
		public static readonly int houseHomeComingBeacon = 9417;
	}

	public partial class Npcs
	{
		/// <summary>
		/// C# is case-sensitive, so Npcs and NPCs are two separate classes, and an id declared in
		/// one can't be reached through the other.
		/// </summary>
		public static readonly int _100 = 100;
		public static readonly int _120 = 120;
		public static readonly int _482 = 482;
		public static readonly int _628 = 628;
		public static readonly int _872 = 872;
		public static readonly int _887 = 887;
		public static readonly int _892 = 892;
		public static readonly int _908 = 908;
		public static readonly int _913 = 913;
		public static readonly int _1080 = 1080;
		public static readonly int _1093 = 1093;

		public partial class Animations
		{
			/// <summary>
			/// Npcs.Animations is nested in Npcs and is a different class from DataLists.Animations
			/// further down.
			/// </summary>
			public static readonly int _864 = 864;
		}
	}

	public partial class NPCs
	{
		/// <summary>
		/// These NPCs ids are consecutive, 1501 to 1503.
		/// </summary>
		public static readonly int drPowerfistsAssistant = 1501;
		public static readonly int harshwindHeroAchWaterWellNpc = 1502;
		public static readonly int haywindPrisonGuard = 1503;
	}

	public partial class Traits
	{
		/// <summary>
		/// The same number can appear in another list, as 103 does in Abilities, so an id only has
		/// meaning together with its class.
		/// </summary>
		public static readonly int _30 = 30;
		public static readonly int _35 = 35;
		public static readonly int _36 = 36;
		public static readonly int _42 = 42;
		public static readonly int _47 = 47;
		public static readonly int _48 = 48;
		public static readonly int _103 = 103;
		public static readonly int _173 = 173;
		public static readonly int _174 = 174;
		public static readonly int _175 = 175;
		public static readonly int _176 = 176;
		public static readonly int _177 = 177;
		public static readonly int _178 = 178;
		public static readonly int _179 = 179;
		public static readonly int _180 = 180;
		public static readonly int _181 = 181;
		public static readonly int _182 = 182;
		public static readonly int _183 = 183;
		public static readonly int _184 = 184;
		public static readonly int _185 = 185;
		public static readonly int _186 = 186;
		public static readonly int _187 = 187;
		public static readonly int _188 = 188;
		public static readonly int _189 = 189;
		public static readonly int _190 = 190;
		public static readonly int _191 = 191;
		public static readonly int _192 = 192;
		public static readonly int _193 = 193;
		public static readonly int _194 = 194;
		public static readonly int _201 = 201;
		public static readonly int _202 = 202;
		public static readonly int _206 = 206;
		public static readonly int _207 = 207;
		public static readonly int _211 = 211;
		public static readonly int _212 = 212;
		public static readonly int _213 = 213;
		public static readonly int _1201 = 1201;
	}

	public partial class Animations
	{
		/// <summary>
		/// The named animation ids start at 1311 and skip 1313.
		/// </summary>
		public static readonly int _545 = 545;
		public static readonly int Stun_01 = 1311;
		public static readonly int StandAttack_02 = 1312;
		public static readonly int StandAttack_04 = 1314;
		public static readonly int dartThrow = 1315;
		public static readonly int powerFistRoll = 1316;
		public static readonly int sit_to_crouch_settle_loop_0_3s = 1317;
	}

	public partial class Abilities
	{
		public static readonly int _103 = 103;
	}

	public partial class QuestPhases
	{
		/// <summary>
		/// QuestPhases names use an x prefix instead of an underscore, so x2 holds 2.
		/// </summary>
		public static readonly int x2 = 2;
		public static readonly int x5 = 5;
		public static readonly int x7 = 7;
		public static readonly int x9 = 9;
	}

	public partial class Audio
	{
		public static readonly int _83 = 83;
		public static readonly int _695 = 695;
		public static readonly int _696 = 696;
		public static readonly int _775 = 775;
		public static readonly int _776 = 776;
		public static readonly int _777 = 777;
		public static readonly int _778 = 778;
		public static readonly int _779 = 779;
		public static readonly int _780 = 780;
		public static readonly int _781 = 781;
		public static readonly int _833 = 833;
		public static readonly int _930 = 930;
	}

	public partial class Sfxs
	{
		/// <summary>
		/// Sfxs, SoundEffect and Audio are three separate id lists, each its own class.
		/// </summary>
		public static readonly int _905 = 905;
		public static readonly int _923 = 923;
		public static readonly int _1086 = 1086;
	}

	public partial class SoundEffect
	{
		/// <summary>
		/// SoundEffect uses 1311 to 1314, numbers that Animations also uses, so values are not
		/// unique across classes.
		/// </summary>
		public static readonly int ding = 1311;
		public static readonly int spong = 1312;
		public static readonly int boyOh = 1313;
		public static readonly int successFanfare = 1314;
	}

	public partial class Effects
	{
		/// <summary>
		/// Effects._30 equals Traits._30 in value only; the two classes are unrelated types.
		/// </summary>
		public static readonly int _30 = 30;
		public static readonly int _115 = 115;
		public static readonly int _116 = 116;
		public static readonly int _117 = 117;
		public static readonly int _123 = 123;
		public static readonly int _124 = 124;
		public static readonly int _125 = 125;
	}

	public partial class Particle
	{
		/// <summary>
		/// Particle.sweetPaw has the value 1311, the same as Animations.Stun_01 and
		/// SoundEffect.ding.
		/// </summary>
		public static readonly int sweetPaw = 1311;
	}
}
