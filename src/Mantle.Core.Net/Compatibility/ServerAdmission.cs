/*
 * Decides how long a server waits for a joining client's mod check and builds the multilingual
 * messages around it. Advance is called repeatedly with the greeting time, current deadline and
 * send backlog. The caller stores the returned deadline and logged flag and passes them to the
 * next call.
 */
using System;
using System.Globalization;

namespace Mantle.Compatibility;

public static class SlowJoinWait
{
    public const float QuietSeconds = 60f;
    public const float CeilingSeconds = 300f;
    public const float FormerTimeoutSeconds = 20f;
    public const int BacklogBytes = 65536;

    public readonly struct Step
    {
        public Step(float deadline, bool holding, bool giveUp, bool logSlow)
        {
            Deadline = deadline;
            Holding = holding;
            GiveUp = giveUp;
            LogSlow = logSlow;
        }

        public float Deadline { get; }
        public bool Holding { get; }
        public bool GiveUp { get; }
        public bool LogSlow { get; }
    }

    /// <summary>
    /// While more than 64 KiB is queued and under 300 s have passed since greeting, the deadline
    /// becomes at least now + 60 and never moves earlier: greeted 0, deadline 20, now 30 gives 90.
    /// Past 20 s, the first such step asks for one slow-join log. Otherwise the join gives up once
    /// now reaches the deadline or the 300 s ceiling, whatever the backlog.
    /// </summary>
    public static Step Advance(float greeted, float deadline, float now, int queuedBytes,
        bool slowLogged)
    {
        if (queuedBytes > BacklogBytes && now < greeted + CeilingSeconds)
        {
            var extended = Math.Max(deadline, now + QuietSeconds);
            var firstSlow = !slowLogged && now - greeted > FormerTimeoutSeconds;
            return new Step(extended, true, false, firstSlow);
        }
        var exhausted = now >= deadline || now >= greeted + CeilingSeconds;
        return new Step(deadline, false, exhausted, false);
    }

    public static string[] NoAnswerLines(float seconds)
    {
        // Format "0" rounds to whole seconds, so 19.6 prints "20".
        var text = seconds.ToString("0", CultureInfo.InvariantCulture);
        return new[]
        {
            "Your game did not answer this server's mod check in " + text + " seconds "
                + "(mods missing, or a very slow connection).",
            "Tu juego no respondió a la comprobación de mods de este servidor en "
                + text + " segundos (faltan mods, o la conexión es muy lenta).",
            "Votre jeu n'a pas répondu à la vérification des mods de ce serveur en "
                + text + " secondes (mods manquants, ou connexion très lente).",
            "Dein Spiel hat die Mod-Prüfung dieses Servers innerhalb von "
                + text + " Sekunden nicht beantwortet (Mods fehlen, oder die Verbindung ist sehr langsam).",
            "Твоя игра не ответила на проверку модов этого сервера за " + text
                + " с (моды отсутствуют или соединение очень медленное).",
            "你的游戏未在 " + text + " 秒内回应此服务器的模组检查（缺少模组，或连接非常慢）。",
            "게임이 " + text + "초 안에 이 서버의 모드 확인에 응답하지 않았습니다(모드가 없거나 연결이 매우 느립니다)."
        };
    }

    public static string ServerRuns(string title, string version)
    {
        // Returns one string with the same sentence in seven languages, separated by " / ".
        var full = title + " " + version;
        return "This server runs " + full + "." +
               " / Este servidor ejecuta " + full + "." +
               " / Ce serveur utilise " + full + "." +
               " / Dieser Server verwendet " + full + "." +
               " / Этот сервер использует " + full + "." +
               " / 此服务器运行 " + full + "。" +
               " / 이 서버는 " + full + "을(를) 실행합니다.";
    }
}
