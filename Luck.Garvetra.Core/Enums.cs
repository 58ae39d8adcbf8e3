/*
 * Three enums of numeric codes: ActionsType for the kind of operation logged, LoginSource for
 * where a login came from, and LoginClientType for the client device or terminal. Most members are
 * aliases that share a value with a primary member, so many names map to one code.
 */
namespace Luck.Garvetra.Core
{
    using System.ComponentModel;

    /// <summary>
    /// The primary values 1, 2, 4 and 8, and 16 and 32 below, are distinct powers of two. Because
    /// aliases share values, Enum.ToString on a stored code may print any name with that value, not
    /// necessarily the primary one.
    /// </summary>
    public enum ActionsType
    {
        /// <summary>
        /// Only the four primary members carry a Description, so reading the attribute through the
        /// field of an alias name finds none.
        /// </summary>
        [Description("新增")]
        Add = 1,
        [Description("删除")]
        Delete = 2,
        [Description("修改")]
        Edit = 4,
        [Description("登录")]
        LOGIN = 8,
        MasterLogin = LOGIN,
        // the names the services log under
        Create = Add,
        Insert = Add,
        Remove = Delete,
        Update = Edit,
        Modify = Edit,
        ADD = Add,
        DELETE = Delete,
        UPDATE = Edit,
        EditData = Edit,
        DelData = Delete,
        AddData = Add,
        Added = Add,
        CREATE = Add,
        Inserted = Add,
        New = Add,
        add = Add,
        insert = Add,
        新增 = Add,
        添加 = Add,
        新建 = Add,
        DEL = Delete,
        Del = Delete,
        DeleteData = Delete,
        Deleted = Delete,
        REMOVE = Delete,
        delete = Delete,
        删除 = Delete,
        EDIT = Edit,
        MOD = Edit,
        MODIFY = Edit,
        Modified = Edit,
        Modity = Edit,
        UPD = Edit,
        UpdateData = Edit,
        Updated = Edit,
        edit = Edit,
        update = Edit,
        修改 = Edit,
        // a state change (lock, unlock) and an extension are edits; an import adds; the data
        // initialisation deletes
        State = Edit,
        操作 = Edit,
        import = Add,
        型_数据初始化 = Delete,
        Cancel = Edit,
        Save = Edit,
        Change = Edit,
        Changed = Edit,
        Write = Edit,
        Close = Edit,
        Operate = Edit,
        Get = Edit,
        SignOut = Edit,
        ResetPwd = Edit,
        充值消费撤单 = Delete,
        // an order revoked, a payment refunded, an online payment started
        Revoke = 8,
        Refund = 16,
        PayStart = 32,
    }

    /// <summary>
    /// Codes 5 and 9 are not assigned, and 0 is Ignore. The aliases below resolve to the same
    /// numbers as the primary members.
    /// </summary>
    public enum LoginSource
    {
        Ignore = 0,
        PC = 1,
        Client = 2,
        APP = 3,
        Cashier = 4,
        QyWechat = 6,
        BossAssistant = 7,
        ApiOnline = 8,
        WEB = 10,
        WECHAT = 11,
        OA = 12,
        CC_API = 13,
        MasterStore = 14,
        FranchiseeWeb = 15,
        // the same sources under the names other callers use
        ShopDesk = PC,
        ShopClient = Client,
        Phone = Client,
        AppClient = APP,
        Pad = APP,
        Welfare = ApiOnline,
        QyWeixinClient = QyWechat,
        QYWECHAT = QyWechat,
        BossAssistClient = BossAssistant,
    }
    public enum LoginClientType
    {
        Web = 0,
        Windows = 1,
        AndroidApp = 2,
        IOS = 3,
        POS_LianDi = 4,
        POS_Sunmi = 5,
        POS_NewLand = 6,
        Cashier_Sunmi = 7,
    }
}
