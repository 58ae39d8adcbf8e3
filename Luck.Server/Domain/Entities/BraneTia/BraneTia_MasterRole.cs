using System;

namespace Luck.Server.Domain.Entities.BraneTia
{
	/*
	职位类型0: 常规职位 1: 自定义职位

	流程说明：
1、先开通模块，再开通模块权限，最后在公司默认角色下边授权完成，然后用PT管理员去授权
2、当新生成一个公司时，数据库操作步骤：
	a.添加一权限默认角色；
	b.再向该角色添加模块权限(在T_AuthList表中insert module权限)。当向自动自定义角色添加权限时，要调用ProAuthListInsert(自定义存储过程)
	操作会更新默认角色的权限；
	c.然后给这个角色分配应哟给的模块权限；模块权限授权为现在的模式：指定权限，默认无；功能权限：之前是默认都有，现在作调整为：指
	定权限，默认无；
3、 如果只是简单的新增/修改默认角色权限，则直接用ProAuthList(自定义存储过程)即可，但如果对程序或数据库结构调整过后，则要执行syncAuthRole.js脚本，
4、初始化系统
	a、在北京审批后，生成的是公司默认角色下边授权，默认授权称为原始默认权限(即在北京中继管理员角色的授权)；
	b、当新生成一个公司时，数据库操作步骤：添加一权限默认角色；再向该角色添加模块权限(在T_AuthList表中insert module权限)。当向自动自定义角色添加权限时，要调用ProAuthListInsert(自定义存储过程)
	操作会更新默认角色的权限；然后给这个角色分配应哟给的模块权限。模块权限授权为现在的模式：指定权限，默认无；功能权限：之前是默认都有，现在作调整为：指
	定权限，默认无；到这步就完成了公司默认角色的授权，最后要执行syncAuthRole.js脚本，将原始默认权限同步到新生成的公司默认角色下边。公司注册时要执行此操作；
	c、执行syncAuthRole.js脚本将北京中继管理员角色原始默认权限，根据类型( 0：常规职位、1自定义职位)，同步到所有角色下边。PT公司是默认的同步原始默认权限的职位；
	模块和功能权限实时生效，权限授权保存后，立即生效；
*/
    public class BraneTia_MasterRole : BraneTiaEntityBase
    {
        /// <summary>
        /// 职位名称
        /// </summary>
        public string RoleName { get; set; }  
        
        /// <summary>
        /// 类型: 1、 0: 常规职位 1: 自定义职位
        /// </summary>
        public byte RoleType { get; set; }  
        
        /// <summary>
        /// 公司和门店编号
        /// </summary>
        public int CompId { get; set; }  
        
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }  
    }

    /// <summary>
    /// Visit counters.
    /// </summary>
    public class BraneTia_Pv
    {
        /// <summary>
        /// 自增ID
        /// </summary>
        public Int32 id { get; set; }

        /// <summary>
        /// 成都访问量
        /// </summary>
        public Int32 cd { get; set; }

        /// <summary>
        /// 北京访问量
        /// </summary>
        public Int32 sj { get; set; }
    }
}
