/*
 * Converts between pvp zone codes 1 to 5 and their colour names in both directions, and throws for
 * anything else.
 */
using System;

namespace Assets.Const
{
    class PvpZone
    {
        public const int Blue = 1;
        public const int Green = 2;
        public const int Yellow = 3;
        public const int Orange = 4;
        public const int Red = 5;

        /// <summary>
        /// Both sides are lowered before comparing, so "RED" and "red" both return 5, and each name
        /// comes from getName, so the two methods stay in step. A null name throws from ToLower
        /// before any comparison, and an unmatched name throws InvalidOperationException carrying
        /// that name.
        /// </summary>
        public static int getCode(string name)
        {
            if (name.ToLower().Equals(PvpZone.getName(PvpZone.Blue).ToLower()))
            {
                return PvpZone.Blue;
            }

            if (name.ToLower().Equals(PvpZone.getName(PvpZone.Green).ToLower()))
            {
                return PvpZone.Green;
            }

            if (name.ToLower().Equals(PvpZone.getName(PvpZone.Yellow).ToLower()))
            {
                return PvpZone.Yellow;
            }

            if (name.ToLower().Equals(PvpZone.getName(PvpZone.Orange).ToLower()))
            {
                return PvpZone.Orange;
            }

            if (name.ToLower().Equals(PvpZone.getName(PvpZone.Red).ToLower()))
            {
                return PvpZone.Red;
            }

            throw new InvalidOperationException("UNKNOWN ZONE NAME " + name);
        }

        /// <summary>
        /// Codes outside 1 to 5, such as 0 or 6, throw rather than returning an empty name.
        /// </summary>
        public static string getName(int code)
        {
            if (code == Blue)
            {
                return "Blue";
            }
            if (code == Green)
            {
                return "Green";
            }
            if (code == Yellow)
            {
                return "Yellow";
            }
            if (code == Orange)
            {
                return "Orange";
            }
            if (code == Red)
            {
                return "Red";
            }
            throw new InvalidOperationException("UNKNOWN ZONE CODE");
        }
    }
}
