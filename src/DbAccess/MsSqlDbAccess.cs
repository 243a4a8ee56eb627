/*
 * Checks a login against a SQL Server user table. The login ID selects one active user row, and
 * its stored password goes through the helper object. The result is compared with the caller's
 * password, and an anonymous Status/Message object comes back. Each call opens and disposes its
 * own connection, so calls share only the connection string and the one helper instance.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Threading.Tasks;
using Dapper;
using Decrypt;
using System.Linq;

namespace MgrSecMsUser.Service.DbAccess
{
    public interface IMsSqlDbAccess
    {
        Task<object> DoValidate(string loginId, string password);
    }
    public class MsSqlDbAccess : IMsSqlDbAccess
    {
        protected string _connectionString;
        private am_futility decryptor;

        public MsSqlDbAccess(string connStr)
        {
            _connectionString = connStr;
            decryptor = new am_futility();
        }

        /// <summary>
        /// Opens a fresh connection, runs the callback on it, and disposes the connection
        /// afterwards. Every failure, timeout or not, is rethrown as a plain Exception with the
        /// original as its inner exception.
        /// </summary>
        protected async Task<T> WithConnection<T>(Func<IDbConnection, Task<T>> getData)
        {
            try
            {
                using (var connection = new SqlConnection(_connectionString))
                {
                    await connection.OpenAsync();
                    return await getData(connection);
                }
            }
            catch (TimeoutException ex)
            {
                throw new Exception(string.Format("{0}.WithConnection() experienced a SQL timeout", GetType().FullName), ex);
            }
            catch (SqlException ex)
            {
                throw new Exception(string.Format("{0}.WithConnection() experienced a SQL exception (not a timeout)", GetType().FullName), ex);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}.WithConnection() experienced a SQL exception (not a timeout)", GetType().FullName), ex);
            }

        }


        public async Task<object> DoValidate(string loginId, string password)
        {
            string sql = "select  Password, FullName from Sec_MsUser where  LoginID=@loginId and  Active=1 ";
            return await WithConnection(async c =>
            {
                dynamic obj = (await c.QueryAsync<dynamic>(sql, new { loginId })).FirstOrDefault();
                // When no row matches, PassDecrypt stays empty and the null check below rejects
                // the login.
                string PassDecrypt = obj != null? decryptor.encryptto(obj.Password, "1") : "";
                if (obj != null && password.Trim().Equals(PassDecrypt.Trim()))
                {
                    return new { Status = true, Message = $"Wellcome {obj.FullName}" };
                }
                return new { Status = false, Message = "Invalid UserId/Password" };
            });
        }
    }
}
