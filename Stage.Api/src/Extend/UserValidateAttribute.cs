/*
 * Runs before a Web API action and checks the first action argument that is a
 * MoZalteToBaseRequest, in a fixed order: blank credentials, then the API record and its status,
 * then the user's password and token, the user's status, and finally the user-API relation and its
 * count. The first failed check returns its own status number and stops the rest. Only a request
 * that passes every check increments and saves the relation's NowNum, so a refused call uses none
 * of the quota.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using Stage.Com.Extend;
using Stage.Model;

namespace Stage.Api.Extend
{
    /// <summary>
    /// 接口调用验证: the API, the API user (password, token, status) and the user's quota for the
    /// API. A refused request is answered at once with the Status code of MoZalteToBaseResponse.
    /// </summary>
    public class UserValidateAttribute : ActionFilterAttribute
    {
        /// <summary>
        /// Set per action by the attribute's argument and matched against ApiKeyId in
        /// MoApiManagers.
        /// </summary>
        private readonly MoEnumHelper.ApiKeyId apiKeyId;

        public UserValidateAttribute(MoEnumHelper.ApiKeyId apiKeyId)
        {
            this.apiKeyId = apiKeyId;
        }

        public override void OnActionExecuting(HttpActionContext actionContext)
        {
            // If no argument has this type, the request is null and is refused with status 2.
            var refusal = Validate(actionContext.ActionArguments.Values.OfType<MoZalteToBaseRequest>().FirstOrDefault());
            if (refusal != null)
            {
                // Setting Response skips the action. The refusal is sent with HTTP 200, so callers
                // must read Status in the body.
                actionContext.Response = actionContext.Request.CreateResponse(HttpStatusCode.OK, refusal);
            }
        }

        /// <summary>
        /// null when the call may go on, its count then taken from the user's quota.
        /// </summary>
        private MoZalteToBaseResponse Validate(MoZalteToBaseRequest request)
        {
            if (request == null || string.IsNullOrWhiteSpace(request.UserName) || string.IsNullOrWhiteSpace(request.UserPwd) || string.IsNullOrWhiteSpace(request.Token))
            {
                return Refuse(2, "参数错误：账号、密码和Token不能为空");
            }
            using (var db = new StageEntities())
            {
                int keyId = (int)apiKeyId;
                var api = db.MoApiManagers.FirstOrDefault(b => b.ApiKeyId == keyId);
                if (api == null || api.Status != (int)MoEnumHelper.EmStatus.启用)
                {
                    return Refuse(5, "未知方法");
                }
                var user = db.MoApiUsers.FirstOrDefault(b => b.UserName == request.UserName);
                // The token is made as WeldaRexClient makes it: md5 of "USERNAME_TOKENKEY_PASSWORDMD5".
                if (user == null || !string.Equals(user.UserPwd, request.UserPwd, StringComparison.OrdinalIgnoreCase)
                    || !Md5Extend.VerifyMd5Hash(string.Format("{0}_{1}_{2}", request.UserName.ToUpper(), user.TokenKey.ToUpper(), request.UserPwd.ToUpper()), request.Token))
                {
                    return Refuse(4, "未验证：账号、密码或Token错误");
                }
                if (user.Status != (int)MoEnumHelper.EmStatus.启用)
                {
                    return Refuse(12, "账户被停用");
                }
                var relation = db.MoApiRelations.FirstOrDefault(b => b.UserId == user.UserId && b.ApiId == api.ApiId);
                if (relation == null)
                {
                    return Refuse(10, "账号没有授权，请联系管理人员添加权限");
                }
                // With MaxNum 100, a NowNum of 100 is refused, while 99 passes and is saved as
                // 100.
                if (relation.NowNum >= relation.MaxNum)
                {
                    return Refuse(11, "调用超过单个apikey可调用最大次数");
                }
                relation.NowNum += 1;
                db.SaveChanges();
            }
            return null;
        }

        private static MoZalteToBaseResponse Refuse(int status, string msg)
        {
            return new MoZalteToBaseResponse { Status = status, Msg = msg };
        }
    }
}
