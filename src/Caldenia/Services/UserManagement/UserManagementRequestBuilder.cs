/*
 * Starts a user-management request with its action code and user name, then leaves further fields
 * to the inherited Add.
 */
using Caldenia.Services;

namespace Caldenia.Services.UserManagement {
    public class UserManagementRequestBuilder : RequestBuilder
    {
        public UserManagementRequestBuilder() {
        }

        public UserManagementRequestBuilder Build(int action, string userName) {
            Add(Params.ACTION, action);
            Add(Params.USER_NAME, userName);
            return this;
        }
    }
}
