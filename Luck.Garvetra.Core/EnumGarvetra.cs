namespace Luck.Garvetra.Core
{
    /// <summary>The flag values the member-tag and lucky-draw rules compare the rows with.</summary>
    public static class EnumGarvetra
    {
        /// <summary>IsDelete: 0 kept.</summary>
        public enum BaseInfoState
        {
            NoDeleted = 0
        }

        /// <summary>A 1/0 switch of a rule (IsCumulativeAmount, IsDouble...) or the IsResting flag: 1 on.</summary>
        public enum IFEnableState
        {
            Y = 1
        }

        /// <summary>RevokeState of an order: 0 not revoked.</summary>
        public enum RevokeStateType
        {
            Normal = 0
        }

        /// <summary>How a member got a tag: 1 by hand (the tag service), 2 by the automatic rules.</summary>
        public enum ActionType
        {
            Auto = 2
        }

        /// <summary>GameState of a marketing game: 1 running, 2 not started, 3 ended.</summary>
        public enum GameState
        {
            Open = 1
        }
    }
}
