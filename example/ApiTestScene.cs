// The host's part: builds the APITest scene (the persistent objects and the OnGUI console of the server's API).
using UnityEngine;
using Parts = Build;

static class ApiTestScene
{
    public static void Build()
    {
        LoginScene.Persistent();

        // The console's fields as the scene leaves them: empty texts (Unity serializes strings as ""), the hints of
        // the input fields, and the layout of its buttons and log.
        Parts.Add<APITest>(Parts.Go("APITest"),
            "GUIskin", Skin(),
            "id", string.Empty,
            "email", string.Empty,
            "pwd", string.Empty,
            "referer", string.Empty,
            "token", string.Empty,
            "equip_id", string.Empty,
            "type", Definition.ROOMTYPE.L,
            "property", RoomProperty.O,
            "log", string.Empty,
            "accounts", new APITest.AccountList(),
            "new_pwd", "new password...",
            "other_id", "id...",
            "WopayEmail", "email...",
            "WopayPwd", "password...",
            "WopayAmount", "amount...",
            "WopayNumber", "number...",
            "equipList", new System.Collections.Generic.List<string>(),
            "_fastLoginBtnW", 60f,
            "_textFieldH", 20f,
            "_textFieldW", 100f,
            "_textFieldInterval", 20f,
            "_LabelFieldW", 80f,
            "_buttonH", 25f,
            "_buttonW", 120f,
            "_buttonInterval", 30f,
            "_logRect", new Rect(0, 0, 0, 0),
            "_logUseScreenRect", true);
    }

    static GUISkin Skin()
    {
        var skin = ScriptableObject.CreateInstance<GUISkin>();
        skin.name = "APITestSkin";
        return skin;
    }
}
