/*
 * Groups the integer result codes for account, character and mail operations, with one nested
 * class per operation. In every nested class SUCCESS is 1 and every error is negative, so the sign
 * alone tells success from failure. The same number means different things in different classes,
 * so a code can only be read together with the operation it answers.
 */
namespace Assets.Const
{
    public class ResultCodes
    {
        /// <summary>
        /// Here -1 is ERROR_USERNAME_TAKEN, while in AccountCreation it is
        /// ERROR_USERNAME_UNAVAILABLE and in AccountLogin ERROR_UNSPECIFIED. Reading a code against
        /// the wrong class gives the wrong message.
        /// </summary>
        public class CharacterCreation
        {
            public const int SUCCESS = 1;
            public const int ERROR_USERNAME_TAKEN = -1;
            public const int ERROR_UNSPECIFIED = -2;
            public const int ERROR_INVALID_REQUEST = -3;
            public const int ERROR_MAX_CHARACTERS = -4;
            public const int ERROR_INVALID_NAME = -5;
            public const int ERROR_SAME_NAME_ACC = -6;
            public const int ERROR_NAME_TOO_LONG = -7;
        }

        /// <summary>
        /// The numbering has gaps: -9 and -12 have no name, and SUCCESS is declared last rather
        /// than first.
        /// </summary>
        public class AccountCreation
        {
            public const int ERROR_USERNAME_UNAVAILABLE = -1;
            public const int ERROR_PWD_TOO_SHORT = -2;
            public const int ERROR_INVALID_STEAMID = -3;
            public const int ERROR_UNKNOWN = -4;
            public const int ERROR_INVALID_ACC_EMAIL = -5;
            public const int ERROR_INVALID_PWD = -6;

            public const int ERROR_USERNAME_ALREADY_EXISTS = -7;
            public const int ERROR_STEAM_ID_ALREADY_EXISTS = -8;

            public const int ERROR_PWD_TOO_LARGE = -10;

            public const int ERROR_LOGIN_DISABLED = -11;

            public const int ERROR_NAME_TOO_SHORT = -13;
            public const int ERROR_NAME_TOO_LONG = -14;


            public const int SUCCESS = 1;
        }

        /// <summary>
        /// -6 and -7 are not assigned here, so a reply carrying them matches none of these
        /// constants.
        /// </summary>
        public class AccountLogin
        {
            public const int ERROR_UNSPECIFIED = -1;
            public const int ERROR_INVALID_USR_PWD = -2;
            public const int ERROR_ACCOUNT_ALREADY_LOGGED = -3;
            public const int ERROR_STEAM_ID_LOGGEDIN = -4;
            public const int ERROR_INVALID_STEAMID = -5;
            public const int ERROR_INVALID_VERSION = -8;
            public const int ERROR_OUTDATED_VERSION = -9;
            public const int ERROR_BANNED = -10;
            public const int ERROR_INVALID_ACTOR = -11;
            public const int ERROR_ASSOCIATE_REQUEST = -12;
            public const int ERROR_LOGIN_USING_ACCOUNT_CREDENTIALS = -13;
            public const int ERROR_CREATE_ACC_AND_ASSOCIATE = -14;
            
            public const int SUCCESS = 1;
        }

        /// <summary>
        /// Deletion has two specific refusals, for owning a guild house and for leading a guild,
        /// besides the catch-all -1.
        /// </summary>
        public class CharacterDeletion
        {
            public const int ERROR_UNSPECIFIED = -1;
            public const int ERROR_OWNS_GUILDHOUSE = -2;
            public const int ERROR_LEADS_GUILD = -3;

            public const int SUCCESS = 1;
        }

        public class CharacterLogin
        {
            public const int SUCCESS = 1;
            public const int ERROR_UNSPECIFIED = -1;
            public const int ERROR_CHARACTER_DISABLED = -2;
        }

        /// <summary>
        /// Both this class and AccountPasswordRecovery report an email that was not found, but with
        /// different values: -2 here and -3 there.
        /// </summary>
        public class EmailAccountRecovery
        {
            public const int SUCCESS = 1;
            public const int ERROR_UNSPECIFIED = -1;
            public const int ERROR_EMAIL_NOTFOUND = -2;
            public const int ERROR_INVALID_REQUEST = -3;
        }

        public class AccountPasswordChange
        {
            public const int SUCCESS = 1;
            public const int ERROR_UNSPECIFIED = -1;
            public const int ERROR_INCORRECT_OLD_PW = -2;
            public const int ERROR_INVALID_REQUEST = -3;
            public const int ERROR_NEW_PW_TOO_LONG = -4;
            public const int ERROR_NEW_PW_INVALID = -5;
            public const int ERROR_NEW_PW_TOO_SHORT = -6;
            public const int ERROR_PASSWORD_SAME = -7;
        }

        /// <summary>
        /// Errors start at -2 here; -1 has no name in this class.
        /// </summary>
        public class AccountPasswordRecovery
        {
            public const int SUCCESS = 1;
            public const int ERROR_INVALID_REQUEST = -2;
            public const int ERROR_EMAIL_NOT_FOUND = -3;
        }

        /// <summary>
        /// -4 is skipped, so the codes run -1, -2, -3 and then -5 to -7.
        /// </summary>
        public class CharacterAssociation
        {
            public const int SUCCESS = 1;
            public const int ERROR_UNSPECIFIED = -1;
            public const int ERROR_MAX_CHARACTERS = -2;
            public const int ERROR_INVALID_REQUEST = -3;
            public const int ERROR_ALREADY_HAS_ACCOUNT = -5;
            public const int ERROR_NOT_ALLOWED = -6;
            public const int ERROR_INVALID_USR_PWD = -7;
        }

        public class MailCreation
        {
            public const int SUCCESS = 1;
            public const int ERROR_UNSPECIFIED = -1;
            public const int ERROR_INVALIDREQUEST = -2;
            public const int ERROR_INVALID_SUBJECT = -3;
            public const int ERROR_MAX_CONTENT_CHARACTERS = -4;
            public const int ERROR_EMPTY_MAIL = -5;
            public const int ERROR_MAX_SUBJECT_CHARACTERS = -6;
            public const int ERROR_PLAYER_NOT_EXIST = -7;
        }

        /// <summary>
        /// This class has both ERROR_UNSPECIFIED (-1) and ERROR_UNKNOWN (-4) as separate codes.
        /// </summary>
        public class MailRemoval
        {
            public const int SUCCESS = 1;
            public const int ERROR_UNSPECIFIED = -1;
            public const int ERROR_NOT_ALLOWED = -2;
            public const int ERROR_INVALID_REQUEST = -3;
            public const int ERROR_UNKNOWN = -4;
        }
        /// <summary>
        /// Only success or an unspecified failure is defined for fetching mail.
        /// </summary>
        public class MailsRequest
        {
            public const int SUCCESS = 1;
            public const int ERROR_UNSPECIFIED = -1;
        }

    }
}
