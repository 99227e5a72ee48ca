// The start program's achievement list (what the project's AchievementList asset holds): the sixteen achievements and how each is validated.
namespace Example
{
    public static class AchievementAssets
    {
        /// <summary>Every achievement is won at once, except FiftyKills (50 thieves eaten) and SRank (custom).</summary>
        public static AchievementList List()
        {
            // SceneKit.Asset supplies the list object by name. The assignment below replaces its
            // Achievements array outright, so each call drops whatever entries the asset held
            // before.
            var list = SceneKit.Asset<AchievementList>("AchievementList");
            // Sixteen entries, in this order. Every call to Make that passes no validation gets
            // OneOff with an amount of 0. FiftyKills passes Progress with a target of 50. SRank
            // passes Custom but keeps the default amount of 0.
            list.Achievements = new[]
            {
                Make(Achievement.ID.FirstBlood, "First Blood", "Eat a thief.", Achievement.Grade.Bronze),
                Make(Achievement.ID.Ice, "Cold Storage", "Freeze a thief.", Achievement.Grade.Bronze),
                Make(Achievement.ID.Fan, "Air Con", "Hurt a thief with a ceiling fan.", Achievement.Grade.Bronze),
                Make(Achievement.ID.Soap, "Slippery", "Hurt a thief with a bar of soap.", Achievement.Grade.Bronze),
                Make(Achievement.ID.KnifeHack, "Knife Thrower", "Hit a thief with a knife while hacking.", Achievement.Grade.Silver),
                Make(Achievement.ID.Coffee, "Fresh Brew", "Burn a thief with the coffee machine.", Achievement.Grade.Bronze),
                Make(Achievement.ID.Shower, "Cold Shower", "Blow a thief out of the shower.", Achievement.Grade.Bronze),
                Make(Achievement.ID.Fireplace, "Warm Welcome", "Burn a thief in the fireplace.", Achievement.Grade.Bronze),
                Make(Achievement.ID.Window, "Way Out", "Hit a thief with the window it came in by.", Achievement.Grade.Silver),
                Make(Achievement.ID.Collateral, "Collateral", "Hurt two thieves with one object.", Achievement.Grade.Silver),
                Make(Achievement.ID.FiftyKills, "Fifty", "Eat fifty thieves.", Achievement.Grade.Gold, Achievement.Validation.Progress, 50),
                Make(Achievement.ID.Accuracy, "Accuracy", "Win a level with nine in ten traps hitting.", Achievement.Grade.Silver),
                Make(Achievement.ID.FullyClean, "Spotless", "Win a level with the house nine tenths clean.", Achievement.Grade.Silver),
                Make(Achievement.ID.Chase, "Cat and Mouse", "Stay chased for thirty seconds.", Achievement.Grade.Bronze),
                Make(Achievement.ID.SRank, "S Rank", "Win a level with an S+ rank.", Achievement.Grade.Gold, Achievement.Validation.Custom),
                Make(Achievement.ID.CompleteAll, "House Proud", "Finish level 6.", Achievement.Grade.Platinum),
            };
            // Every call hands back the asset object that SceneKit.Asset returned, with its array
            // rebuilt from scratch.
            return list;
        }

        /// <summary>
        /// Every entry gets the same "Locked." text as its locked description, whatever its grade.
        /// The last two parameters are optional. For example, Make(FiftyKills, …, Progress, 50)
        /// yields ValidationType Progress and Amount 50, while a plain bronze call yields OneOff
        /// and 0.
        /// </summary>
        static Achievement Make(Achievement.ID id, string title, string description, Achievement.Grade grade,
            Achievement.Validation validation = Achievement.Validation.OneOff, int amount = 0) =>
            new Achievement { Identifier = id, Title = title, Description = description, LockedDescription = "Locked.", Value = grade, ValidationType = validation, Amount = amount };
    }
}
