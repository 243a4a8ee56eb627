/*
 * Serves GET /api/MsUser/{logId}/{password}. Both segments go to the injected database access, and
 * its Status and Message return as JSON, always with HTTP 200.
 */
using MgrSecMsUser.Service.DbAccess;
using Nancy;
using System;

namespace MgrSecMsUser.Service
{
    public class SecUserMgrModule : NancyModule
    {

        IMsSqlDbAccess da;
        public SecUserMgrModule(IMsSqlDbAccess dbAccess) : base("/api/MsUser/")
        {
            da = dbAccess;
            Get("{logId}/{password}", async args =>
            {
                var result = await da.DoValidate(args.logId, args.password);
                return Response.AsJson(new { result.Status, result.Message}, HttpStatusCode.OK);
            });
        }
    }
}
