namespace Luck.Garvetra.WindowsService
{
    /// <summary>
    /// Holds one single-row INSERT statement per table as a public constant. Each statement lists
    /// Id first and pairs every column with a placeholder of the same name after @, in the same
    /// order, so editing a column list means editing the VALUES list and the values the caller
    /// binds as well. Because these are const, other assemblies that use them get the text copied
    /// in when they compile and must be rebuilt to see a change.
    /// </summary>
    public class ChainConstSQL
    {
        /// <summary>
        /// The block IsDelete, CreateUid, CreateTime, ModifyTime, ModifyUid, DeleteTime, DeleteUid
        /// also appears in the user, member level, member card, goods class, supplier, staff class
        /// and user role statements, so callers of any of them must supply all seven values.
        /// </summary>
        public const string InsertShopSql = "INSERT INTO tbl_shop (Id, ShopName, ShopProvince, ShopCity, ShopArea, Address, LinkMan, LinkMobile, MessageNumber, Remark, CompID, IsMasterShop, IndustryId, DoorPhoto, IsDelete, CreateUid, CreateTime, ModifyTime, ModifyUid, DeleteTime, DeleteUid) VALUES (@Id, @ShopName, @ShopProvince, @ShopCity, @ShopArea, @Address, @LinkMan, @LinkMobile, @MessageNumber, @Remark, @CompID, @IsMasterShop, @IndustryId, @DoorPhoto, @IsDelete, @CreateUid, @CreateTime, @ModifyTime, @ModifyUid, @DeleteTime, @DeleteUid);";
        /// <summary>
        /// ShopID and CompID come last in this column list rather than next to Id, so code that
        /// builds values by position must follow this exact order.
        /// </summary>
        public const string InsertUserSql = "INSERT INTO tbl_user (Id, UserName, Password, UserAccount, Mobile, Address, State, Remark, RoleId, RoleName, IsDelete, CreateUid, CreateTime, ModifyTime, ModifyUid, DeleteTime, DeleteUid, ShopID, CompID) VALUES (@Id, @UserName, @Password, @UserAccount, @Mobile, @Address, @State, @Remark, @RoleId, @RoleName, @IsDelete, @CreateUid, @CreateTime, @ModifyTime, @ModifyUid, @DeleteTime, @DeleteUid, @ShopID, @CompID);";
        /// <summary>
        /// Unlike the other statements here, this one has neither a CompID nor a ShopID column, so
        /// this insert does not tie a level to a company or shop.
        /// </summary>
        public const string InsertMemberLevelSql = "INSERT INTO tbl_member_level (Id, LevelName, StartValue, PointPercent, PointInfo, DiscountPercent, StartCount, TimeCardType, TimeCardQty, Remark, UpLevelType, UpLevelNum, UpLevelID, UpLevelDown, SaleMoney, TopUpRules, FixedAmount, IsDefault, IsDelete, CreateUid, CreateTime, ModifyTime, ModifyUid, DeleteTime, DeleteUid) VALUES (@Id, @LevelName, @StartValue, @PointPercent, @PointInfo, @DiscountPercent, @StartCount, @TimeCardType, @TimeCardQty, @Remark, @UpLevelType, @UpLevelNum, @UpLevelID, @UpLevelDown, @SaleMoney, @TopUpRules, @FixedAmount, @IsDefault, @IsDelete, @CreateUid, @CreateTime, @ModifyTime, @ModifyUid, @DeleteTime, @DeleteUid);";
        public const string InsertMemberSql = "INSERT INTO tbl_member_card (Id, CardID, CardName, Mobile, LevelID, ShopID, PassWord, Sex, IdentityCode, BirthdayType, BirthdayYear, BirthdayMonth, BirthdayDay, State, PassDate, Referer, RefererCardID, RefererName, ExtTree, Staff, StaffName, Address, Avatar, Remark, CompID, CardMoney, PlateNumber, RegSource, OutCardID, IsDelete, CreateUid, CreateTime, ModifyTime, ModifyUid, DeleteTime, DeleteUid) VALUES (@Id, @CardID, @CardName, @Mobile, @LevelID, @ShopID, @PassWord, @Sex, @IdentityCode, @BirthdayType, @BirthdayYear, @BirthdayMonth, @BirthdayDay, @State, @PassDate, @Referer, @RefererCardID, @RefererName, @ExtTree, @Staff, @StaffName, @Address, @Avatar, @Remark, @CompID, @CardMoney, @PlateNumber, @RegSource, @OutCardID, @IsDelete, @CreateUid, @CreateTime, @ModifyTime, @ModifyUid, @DeleteTime, @DeleteUid);";
        /// <summary>
        /// Like the other sys_ configuration inserts below, this one carries only Id and CompID for
        /// identity and has none of the create, modify or delete columns.
        /// </summary>
        public const string InsertConsumeConfigSql = "INSERT INTO sys_consume_config (Id, CompID, MoneyPrecision, PointPrecision, IsAllowModifyGoodsPrice, IsAllowModifyGoodsTotal, IsAllowTouristsConsume, IsAllowModifyOrderTotal, IsQuickPayAccountingMode, DailyMoneyUseLimit, IsEnablePayForWeChatRegister, PointOffsetCashPrecent, MoneyWithdrawCashPrecent, GoodsIsSharedBetweenShop, JCXFDetailIsSharedBetweenShop, RevokePwd, IsEnableECRules, EWSCodeType, EWSCodeFormat) VALUES (@Id, @CompID, @MoneyPrecision, @PointPrecision, @IsAllowModifyGoodsPrice, @IsAllowModifyGoodsTotal, @IsAllowTouristsConsume, @IsAllowModifyOrderTotal, @IsQuickPayAccountingMode, @DailyMoneyUseLimit, @IsEnablePayForWeChatRegister, @PointOffsetCashPrecent, @MoneyWithdrawCashPrecent, @GoodsIsSharedBetweenShop, @JCXFDetailIsSharedBetweenShop, @RevokePwd, @IsEnableECRules, @EWSCodeType, @EWSCodeFormat);";
        public const string InsertMemberConfigSql = "INSERT INTO sys_member_config (Id, CompID, IsEnablePwdForRegister, MemberDefaultPwd, IsEnablePwdForConsume, IsEnablePwdForRedeem, RecommendPoint, IsVerifyMobileForRegister, MemberIsSharedBetweenShop) VALUES (@Id, @CompID, @IsEnablePwdForRegister, @MemberDefaultPwd, @IsEnablePwdForConsume, @IsEnablePwdForRedeem, @RecommendPoint, @IsVerifyMobileForRegister, @MemberIsSharedBetweenShop);";
        /// <summary>
        /// The whole payment setup goes into the single PaymentConfig column as one value, so this
        /// statement does not check its inner structure.
        /// </summary>
        public const string InsertPaymentConfigSql = "INSERT INTO sys_payment_config (Id, CompID, PaymentConfig) VALUES (@Id, @CompID, @PaymentConfig);";
        /// <summary>
        /// Writes one bill rule per BillKey value given. BillStart, BillMax, BillTable and BillDate
        /// are passed through as supplied, with nothing in the statement relating them.
        /// </summary>
        public const string InsertBillRuleSql = "INSERT INTO sys_bill_rule (Id, CompID, BillKey, BillStart, BillMax, BillTable, BillDate) VALUES (@Id, @CompID, @BillKey, @BillStart, @BillMax, @BillTable, @BillDate);";
        public const string InsertSMSTemplateSql = "INSERT INTO tbl_sms_msg_template (Id, TempName, TempKey, TempCode, TempType, TempContent, IsAble, CompID) VALUES (@Id, @TempName, @TempKey, @TempCode, @TempType, @TempContent, @IsAble, @CompID);";
        /// <summary>
        /// ParentID and ParentList are both stored as given, so the caller must keep them
        /// consistent with each other; the insert does not derive one from the other.
        /// </summary>
        public const string InsertGoodsClassSql = "INSERT INTO tbl_goods_class (Id, ClassName, ParentID, ParentList, IsDelete, CreateUid, CreateTime, ModifyTime, ModifyUid, DeleteTime, DeleteUid, ShopID, CompID) VALUES (@Id, @ClassName, @ParentID, @ParentList, @IsDelete, @CreateUid, @CreateTime, @ModifyTime, @ModifyUid, @DeleteTime, @DeleteUid, @ShopID, @CompID);";
        public const string InsertSupplierSql = "INSERT INTO tbl_supplier (Id, Name, Address, Link, Telephone, Remark, IsDelete, CreateUid, CreateTime, ModifyTime, ModifyUid, DeleteTime, DeleteUid, ShopID, CompID) VALUES (@Id, @Name, @Address, @Link, @Telephone, @Remark, @IsDelete, @CreateUid, @CreateTime, @ModifyTime, @ModifyUid, @DeleteTime, @DeleteUid, @ShopID, @CompID);";
        public const string InsertStaffClassSql = "INSERT INTO tbl_staff_class (Id, ClassName, Remark, CompID, IsDelete, CreateUid, CreateTime, ModifyTime, ModifyUid, DeleteTime, DeleteUid) VALUES (@Id, @ClassName, @Remark, @CompID, @IsDelete, @CreateUid, @CreateTime, @ModifyTime, @ModifyUid, @DeleteTime, @DeleteUid);";
        public const string InsertUserRoleSql = "INSERT INTO tbl_user_role (Id, RoleName, Remark, IsDelete, CreateUid, CreateTime, ModifyTime, ModifyUid, DeleteTime, DeleteUid, ShopID, CompID) VALUES (@Id, @RoleName, @Remark, @IsDelete, @CreateUid, @CreateTime, @ModifyTime, @ModifyUid, @DeleteTime, @DeleteUid, @ShopID, @CompID);";

        /// <summary>
        /// The table name is spelled tbl_role_premission and must be kept exactly as written for
        /// the statement to reach that table.
        /// </summary>
        public const string InsertRolePremissionSql = "INSERT INTO tbl_role_premission (Id, DepthCode, ToolBarValue, RowValue, RoleId, ModelId, CompID, State) VALUES (@Id, @DepthCode, @ToolBarValue, @RowValue, @RoleId, @ModelId, @CompID, @State);";

    }
}
