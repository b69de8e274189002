/*
 * Account and token; a null or empty account means not logged.
 */
namespace QuareFen.MSConnect.Login;

public class User
{
    public string Account { get; set; }

    public string Token { get; set; }

    public bool IsLogged => !string.IsNullOrEmpty(Account);
}
