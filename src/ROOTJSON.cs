/*
 * Defines serializable shapes for server JSON: a login reply with response code, token and User
 * (id, coins, gems, country), and a friend list Root holding name and id pairs under "data". The
 * field names are the JSON keys.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ROOTJSON
{
    public int responseCode;
    public string token_type;
    public string accessToken;
    public User user;
}

[Serializable]
public class User
{
    public int id;
    public int coins;
    public int gems;
    public string country_code;
}

[Serializable]
public class friends
{
    public string name;
    public string id;
}

[Serializable]
public class Root
{
    public List<friends> data;
}
