/*
 * Wraps Facebook SDK calls for checking and requesting read permissions and for logging app
 * events. Permission checks query the Graph API's /me/permissions endpoint, parse the raw JSON
 * into an FBPermissionsResponseView, and report the outcome through callbacks. The single-scope
 * methods wrap their array counterparts. Requesting new permissions runs a read-permission login
 * first and, on success, queries the permission list again, so the caller sees what was granted.
 * Any failure along the way surfaces as a null view, which the SCOPE_RESULTS wrappers turn into
 * ERROR.
 */
using Facebook.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace Common.Extensions.Facebook
{
    public static class FBExtension
    {
        /// <summary>
        /// Outcome reported by the permission checks: ERROR means the Graph request, its parsing or
        /// the login failed, and FALSE means the data arrived but a scope isn't granted.
        /// </summary>
        public enum SCOPE_RESULTS
        {
            FALSE = 0,
            TRUE = 1,
            ERROR = 2
        }

        #region Scope Resolver

        /// <summary>
        /// Check if user has this scope of permission
        /// </summary>
        /// <param name="scope"></param>
        /// <param name="actionCallBack"></param>
        public static void IsFacebookScopeExist(string scope, Action<SCOPE_RESULTS> actionCallBack)
        {
            IsFacebookScopesExist(new string[] { scope }, actionCallBack);
        }

        public static void IsFacebookScopesExist(IEnumerable<string> permissions, Action<SCOPE_RESULTS> callback)
        {
            GetFacebookPermissions(permissions, (permissionResult) =>
            {
                if (permissionResult == null)
                {
                    callback(SCOPE_RESULTS.ERROR);
                }
                else
                {
                    bool ret = true;

                    // Every requested permission must be granted; an empty list leaves ret true
                    // and reports TRUE.
                    foreach (var p in permissions)
                    {
                        ret &= permissionResult.IsGranted(p);
                    }

                    callback(ret ? SCOPE_RESULTS.TRUE : SCOPE_RESULTS.FALSE);
                }
            });
        }

        public static void GetFacebookPermissions(IEnumerable<string> scopes, Action<FBPermissionsResponseView> callBack)
        {
            FB.API("/me/permissions", HttpMethod.GET, (IGraphResult scopeResult) =>
            {
                // Parse failures are caught so the caller still gets exactly one callback, with
                // null, rather than none.
                if (string.IsNullOrEmpty(scopeResult.Error))
                {
                    FBPermissionsResponseView permissions;
                    try
                    {
                        permissions = FBPermissionsResponseView.FromJson(scopeResult.RawResult);
                    }
                    catch (Exception e)
                    {
                        callBack(null);
                        Debug.LogException(e);
                        return;
                    }
                    callBack(permissions);
                }
                else
                {
                    callBack(null);
                    Debug.LogWarning("FacebookHelper FBResult : " + scopeResult.Error);
                }
            });
        }

        public static void GetNewPermission(string scope, Action<SCOPE_RESULTS> callBack)
        {
            GetNewPermissions(new string[] { scope }, (scopeResults) =>
            {
                if (scopeResults == null)
                {
                    callBack(SCOPE_RESULTS.ERROR);
                }
                else
                {
                    SCOPE_RESULTS hasScope = SCOPE_RESULTS.FALSE;

                    FBPermissionsResponseView.Permission permission = scopeResults.GetPermission(scope);

                    // A scope missing from the response counts as FALSE, not ERROR.
                    if (permission != null && permission.Status)
                    {
                        hasScope = SCOPE_RESULTS.TRUE;
                    }

                    callBack(hasScope);
                }
            });
        }

        public static void GetNewPermissions(IEnumerable<string> scopes, Action<FBPermissionsResponseView> callBack)
        {
            // The login result is checked only for an error; the granted set comes from a fresh
            // /me/permissions query made afterwards.
            FB.LogInWithReadPermissions(scopes, delegate (ILoginResult loginResult)
            {
                if (string.IsNullOrEmpty(loginResult.Error))
                {
                    GetFacebookPermissions(scopes, (FBPermissionsResponseView result) =>
                    {
                        callBack(result);
                    });
                }
                else
                {
                    callBack(null);
                }
            });
        }
        #endregion

        public static void LogEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parametres = null)
        {
            FB.LogAppEvent(logEvent, valueToSum, parametres);
        }

        /// <summary>
        /// Logs a custom app event to Facebook.
        /// </summary>
        /// <param name="category">Category.</param>
        /// <param name="action">Action.</param>
        /// <param name="label">Label.</param>
        /// <param name="valueToSum">Value to sum.</param>
        public static void LogEvent(string category, string action = null, string label = null, float? valueToSum = null)
        {
            var param = new Dictionary<string, object>();

            if (!string.IsNullOrEmpty(action))
            {
                param["Action"] = action;
            }
            if (!string.IsNullOrEmpty(label))
            {
                param["Label"] = label;
            }
            // With both action and label empty, null is passed rather than an empty dictionary;
            // with only action "Buy", the parameters hold just Action = "Buy".
            if (param.Count == 0)
            {
                param = null;
            }

            LogEvent(category, valueToSum, param);
        }
    }
}
