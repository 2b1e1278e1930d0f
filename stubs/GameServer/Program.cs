// Stand-in of the game's server for running the game outside its real backend: settings, accounts and the HTTP API under /api/.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

var builder = WebApplication.CreateBuilder(args);
if (string.IsNullOrEmpty(builder.Configuration["urls"]))
{
    builder.WebHost.UseUrls("http://127.0.0.1:5080");
}
builder.Logging.AddFilter("Microsoft", LogLevel.Warning);
var store = new Store
{
    AppVersion = builder.Configuration["AppVersion"] ?? "1.0",
    TokenLifetime = TimeSpan.Parse(builder.Configuration["TokenLifetime"] ?? "1.00:00:00", CultureInfo.InvariantCulture),
};
var app = builder.Build();
app.UseWebSockets();
var sockets = new Sockets(store);
app.Map("/", (Func<HttpContext, Task>)sockets.Accept);

void Api(string method, string path, bool needToken, Func<Call, Reply> handler)
{
    app.MapMethods("/api/" + path, new[] { method }, async (HttpContext ctx) =>
    {
        var call = new Call { Link = ctx.Request.Scheme + "://" + ctx.Request.Host };
        foreach (var pair in ctx.Request.Query)
        {
            call.Params[pair.Key] = pair.Value.ToString();
        }
        var body = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
        foreach (var pair in QueryHelpers.ParseQuery(body))
        {
            call.Params[pair.Key] = pair.Value.ToString();
        }
        Reply reply;
        lock (store)
        {
            call.Token = ctx.Request.Headers["token"].ToString();
            call.User = store.UserOfToken(call.Token);
            reply = needToken && call.User == null ? Reply.Fail("無效的token") : handler(call);
        }
        var json = new JsonObject { ["status"] = reply.Status, ["message"] = reply.Message, ["data"] = reply.Data };
        await Results.Text(Store.Json(json), "application/json; charset=utf-8").ExecuteAsync(ctx);
    });
}

Api("GET", "system/appOnline", false, c => Reply.Ok(new JsonObject { ["appOnline"] = store.AppVersion }));

Api("GET", "user/login", false, c =>
{
    var user = store.Find(c["name"]);
    if (user == null || user.Password != c["password"])
    {
        return Reply.Fail("帳號或密碼錯誤", "LoginFail");
    }
    var expire = store.NewToken(user, out string token);
    return Reply.Ok(new JsonObject
    {
        ["user"] = new JsonObject
        {
            ["name"] = user.Name,
            ["token"] = token,
            ["token_expire"] = new JsonObject { ["date"] = expire, ["timezone_type"] = 3, ["timezone"] = "UTC" },
        },
    });
});

Api("POST", "user/sign", false, c =>
{
    string name = c["name"], password = c["password"], refererName = c["referer_name"];
    if (name.Length == 0 || password.Length == 0)
    {
        return Reply.Fail("帳號或密碼不可為空");
    }
    if (store.Find(name) != null)
    {
        return Reply.Fail("帳號已被使用");
    }
    var referer = store.Find(refererName);
    if (refererName.Length > 0 && referer == null)
    {
        return Reply.Fail("推薦人不存在");
    }
    var user = new Account { Name = name, Password = password, Email = c["email"], Referer = referer?.Name ?? "" };
    store.Accounts[name] = user;
    var expire = store.NewToken(user, out string token);
    return Reply.Ok(new JsonObject
    {
        ["user"] = new JsonObject
        {
            ["name"] = user.Name,
            ["token"] = token,
            ["token_expire"] = expire,
            ["user_info"] = new JsonObject { ["referer_user_id"] = user.Referer, ["email"] = user.Email },
        },
    });
});

Api("GET", "user/info", true, c =>
{
    var u = c.User;
    var group = store.Referees(u).ToList();
    return Reply.Ok(new JsonObject
    {
        ["user"] = new JsonObject
        {
            ["name"] = u.Name,
            ["user_info"] = new JsonObject
            {
                ["referer_user_id"] = u.Referer,
                ["email"] = u.Email,
                ["coin"] = u.Coin,
                ["bonus"] = store.DailyBonus(u).Sum(level => level.Bonus),
                ["training_count"] = u.Training,
                ["level_code"] = store.LevelOf(u),
                ["group_user_count"] = group.Count,
                ["group_bet_total"] = group.Sum(a => a.Bets.Sum(b => b.Coin)),
            },
        },
    });
});

Api("POST", "user/changePw", true, c =>
{
    if (c.User.Password != c["old_password"])
    {
        return Reply.Fail("舊密碼錯誤");
    }
    if (c["new_password"].Length == 0)
    {
        return Reply.Fail("新密碼不可為空");
    }
    c.User.Password = c["new_password"];
    return Reply.Ok(new JsonObject { ["name"] = c.User.Name });
});

Api("GET", "user/logout", true, c =>
{
    store.Tokens.Remove(c.Token);
    return Reply.Ok(new JsonObject { ["name"] = c.User.Name });
});

Api("GET", "room/category", true, c => Reply.Ok(new JsonObject
{
    ["roomCategorys"] = new JsonArray(Store.Categories.Select(cat => (JsonNode)new JsonObject
    {
        ["category"] = cat.Name,
        ["coin"] = cat.Coin,
        ["min_coin"] = cat.Min,
        ["max_coin"] = cat.Max,
    }).ToArray()),
}));

Api("GET", "room/getTrainingCount", true, c => Reply.Ok(new JsonObject { ["training_count"] = c.User.Training }));

Api("POST", "room/trainingFinished", true, c =>
{
    if (c.User.Training <= 0)
    {
        return Reply.Fail("練習次數已用完");
    }
    c.User.Training--;
    return Reply.Ok(new JsonObject { ["training_count"] = c.User.Training });
});

Api("GET", "coin/dailyBonus", true, c =>
{
    var levels = store.DailyBonus(c.User);
    return Reply.Ok(new JsonObject
    {
        ["dailyCoinTotal"] = new JsonObject { ["total_coin"] = levels.Sum(level => level.Bonus) },
        ["dailyCoinLevels"] = new JsonArray(levels.Select(level => (JsonNode)new JsonObject
        {
            ["level"] = level.Level,
            ["user_count"] = level.Count,
            ["user_bonus"] = level.Bonus,
        }).ToArray()),
    });
});

Api("POST", "coin/transfer", true, c =>
{
    var to = store.Find(c["user_name"]);
    if (!decimal.TryParse(c["coin"], NumberStyles.Number, CultureInfo.InvariantCulture, out decimal coin) || coin <= 0)
    {
        return Reply.Fail("金額錯誤");
    }
    if (to == null || to == c.User)
    {
        return Reply.Fail("帳號不存在");
    }
    if (c.User.Coin < coin)
    {
        return Reply.Fail("金幣不足");
    }
    c.User.Coin -= coin;
    to.Coin += coin;
    return Reply.Ok(new JsonObject { ["user_name"] = to.Name, ["transfer_coin"] = coin, ["coin"] = c.User.Coin });
});

Api("GET", "mall/list", true, c => Reply.Ok(new JsonObject
{
    ["equipments"] = new JsonArray(Store.Equipments.Select(e => (JsonNode)Store.EquipmentJson(e)).ToArray()),
}));

Api("GET", "mall/info", true, c =>
{
    var item = Store.Equipments.FirstOrDefault(e => e.Id == c["equipment_id"]);
    return item.Id == null ? Reply.Fail("商品不存在") : Reply.Ok(new JsonObject { ["equipment"] = Store.EquipmentJson(item) });
});

Api("POST", "mall/buy", true, c =>
{
    var item = Store.Equipments.FirstOrDefault(e => e.Id == c["equipment_id"]);
    if (item.Id == null)
    {
        return Reply.Fail("商品不存在");
    }
    if (c.User.Owned.Contains(item.Id))
    {
        return Reply.Fail("已擁有此商品");
    }
    if (c.User.Coin < item.Price)
    {
        return Reply.Fail("金幣不足");
    }
    c.User.Coin -= item.Price;
    c.User.Owned.Add(item.Id);
    return Reply.Ok(new JsonObject
    {
        ["coin"] = c.User.Coin,
        ["user_equipments"] = new JsonArray(c.User.Owned.Select(id => (JsonNode)new JsonObject { ["id"] = id }).ToArray()),
    });
});

Api("POST", "wopay/order", true, c =>
{
    if (!int.TryParse(c["amount"], NumberStyles.None, CultureInfo.InvariantCulture, out int amount) || amount < 1)
    {
        return Reply.Fail("金額錯誤");
    }
    var now = DateTime.UtcNow;
    var order = new Order { Owner = c.User.Name, Amount = amount, Created = now, Number = "WO" + now.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + (store.Orders.Count + 1).ToString("D6", CultureInfo.InvariantCulture) };
    order.Link = c.Link + "/wopay/pay/" + order.Number;
    store.Orders[order.Number] = order;
    return Reply.Ok(new JsonObject { ["merchant_order_no"] = order.Number, ["payment_link"] = order.Link, ["orderData"] = order.Json() });
});

Api("GET", "wopay/order", true, c => store.Orders.TryGetValue(c["merchant_order_no"], out Order order) && order.Owner == c.User.Name
    ? Reply.Ok(new JsonObject { ["orderData"] = order.Json() })
    : Reply.Fail("訂單不存在"));

Api("PUT", "wopay/order", true, c =>
{
    if (!store.Orders.TryGetValue(c["merchant_order_no"], out Order order) || order.Owner != c.User.Name)
    {
        return Reply.Fail("訂單不存在");
    }
    if (order.Status != "unpaid")
    {
        return Reply.Fail("訂單無法取消");
    }
    order.Status = "canceled";
    return Reply.Ok(new JsonObject { ["cancelOrderData"] = order.Json() });
});

Api("GET", "wopay/account", true, c => c.User.WalletAccount == null
    ? Reply.Fail("尚未建立錢包")
    : Reply.Ok(new JsonObject { ["accountData"] = new JsonObject { ["email"] = c.User.WalletEmail, ["account"] = c.User.WalletAccount } }));

Api("POST", "wopay/account", true, c =>
{
    if (c["email"].Length == 0 || c["password"].Length == 0)
    {
        return Reply.Fail("信箱或密碼不可為空");
    }
    c.User.WalletEmail = c["email"];
    c.User.WalletAccount ??= "WA" + (store.Accounts.Values.Count(a => a.WalletAccount != null) + 1).ToString("D8", CultureInfo.InvariantCulture);
    return Reply.Ok(new JsonObject { ["accountData"] = new JsonObject { ["email"] = c.User.WalletEmail, ["account"] = c.User.WalletAccount } });
});

Api("GET", "wopay/transfers", true, c => Reply.Fail("提領服務未開放"));
Api("POST", "wopay/transfers", true, c => Reply.Fail("提領服務未開放"));

app.MapGet("/wopay/pay/{number}", (string number) =>
{
    lock (store)
    {
        return store.Orders.TryGetValue(number, out Order order)
            ? Results.Text($"Order {order.Number}: {order.Amount} coins, {order.Status}. This payment stand-in takes no payment.\n")
            : Results.NotFound();
    }
});

app.Lifetime.ApplicationStarted.Register(() =>
{
    var addresses = app.Services.GetRequiredService<Microsoft.AspNetCore.Hosting.Server.IServer>().Features.Get<IServerAddressesFeature>().Addresses;
    Console.WriteLine("Game server stand-in listening on " + string.Join(", ", addresses) + " (app version " + store.AppVersion + ", token lifetime " + store.TokenLifetime.ToString("c", CultureInfo.InvariantCulture) + ")");
});
app.Run();

/// <summary>One HTTP call: its parameters (query and form) and the account of its token.</summary>
sealed class Call
{
    public Dictionary<string, string> Params = new Dictionary<string, string>();
    public Account User;
    public string Link, Token;
    public string this[string key] => Params.TryGetValue(key, out string value) ? value.Trim() : "";
}

sealed class Reply
{
    public string Status;
    public string Message = "";
    public JsonObject Data = new JsonObject();
    public static Reply Ok(JsonObject data) => new Reply { Status = "Success", Data = data };
    public static Reply Fail(string message, string status = "Fail") => new Reply { Status = status, Message = message };
}

sealed class Account
{
    public string Name, Password, Email, Referer, WalletEmail, WalletAccount;
    public decimal Coin = 1000;
    public int Training = 3;
    public List<(DateTime Day, decimal Coin)> Bets = new List<(DateTime, decimal)>();
    public List<string> Owned = new List<string>();
}

sealed class Order
{
    public string Number, Owner, Link, Status = "unpaid";
    public int Amount;
    public DateTime Created;
    public JsonObject Json() => new JsonObject
    {
        ["merchant_order_no"] = Number,
        ["amount"] = Amount,
        ["status"] = Status,
        ["payment_link"] = Link,
        ["created_at"] = Created.ToString(Store.TimeFormat, CultureInfo.InvariantCulture),
        ["expired_at"] = Created.AddDays(1).ToString(Store.TimeFormat, CultureInfo.InvariantCulture),
    };
}

/// <summary>All state of the server, in memory; callers hold its lock.</summary>
sealed class Store
{
    public const string TimeFormat = "yyyy-MM-dd HH:mm:ss";
    public const int LevelCount = 6;
    public static readonly int[] LevelReferees = { 1, 5, 10, 20, 50 };
    public const decimal BonusRate = 0.1m;
    public static readonly (string Name, int Coin, int Min, int Max)[] Categories = { ("L", 50, 50, 50), ("M", 100, 100, 100), ("H", 200, 200, 200), ("C", 10, 10, 10000) };
    public static readonly (string Id, int Price)[] Equipments = { ("ball_classic", 100), ("ball_gold", 500), ("shoes_red", 300) };
    static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public string AppVersion;
    public TimeSpan TokenLifetime;
    public Dictionary<string, Account> Accounts = new Dictionary<string, Account>();
    public Dictionary<string, (Account User, DateTime Expire)> Tokens = new Dictionary<string, (Account, DateTime)>();
    public Dictionary<string, Order> Orders = new Dictionary<string, Order>();

    public static string Json(JsonNode node) => node.ToJsonString(JsonOptions);

    public static JsonObject EquipmentJson((string Id, int Price) e) => new JsonObject { ["id"] = e.Id, ["price"] = e.Price };

    public Account Find(string name) => name != null && Accounts.TryGetValue(name, out Account user) ? user : null;

    public string NewToken(Account user, out string token)
    {
        token = Guid.NewGuid().ToString("N");
        var expire = DateTime.UtcNow + TokenLifetime;
        Tokens[token] = (user, expire);
        return expire.ToString(TimeFormat, CultureInfo.InvariantCulture);
    }

    public Account UserOfToken(string token)
    {
        if (string.IsNullOrEmpty(token) || !Tokens.TryGetValue(token, out var entry))
        {
            return null;
        }
        if (entry.Expire <= DateTime.UtcNow)
        {
            Tokens.Remove(token);
            return null;
        }
        return entry.User;
    }

    /// <summary>The accounts that named this one as their referer.</summary>
    public IEnumerable<Account> Referees(Account user) => Accounts.Values.Where(a => a.Referer == user.Name);

    /// <summary>Level 0 for a new account, one more for each count of referees reached.</summary>
    public int LevelOf(Account user)
    {
        int referees = Referees(user).Count();
        return LevelReferees.Count(need => referees >= need);
    }

    /// <summary>Per level: the referees of that level and the bonus of today from their bets.</summary>
    public List<(int Level, int Count, int Bonus)> DailyBonus(Account user)
    {
        var referees = Referees(user).ToList();
        return Enumerable.Range(0, LevelCount).Select(level =>
        {
            var ofLevel = referees.Where(a => LevelOf(a) == level).ToList();
            var bets = ofLevel.Sum(a => a.Bets.Where(b => b.Day == DateTime.UtcNow.Date).Sum(b => b.Coin));
            return (level, ofLevel.Count, (int)Math.Floor(bets * BonusRate));
        }).ToList();
    }
}
