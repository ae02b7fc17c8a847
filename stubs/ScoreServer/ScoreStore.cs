// Stand-in for the game's online score server (www.scores.example/mw/*.php), answering from memory.
// ScoreStore holds the users, scores and shared levels; nothing is written to disk.

using System;
using System.Collections.Generic;
using System.Linq;

namespace ScoreServer
{
    public sealed class ScoreEntry
    {
        public string UserName;
        public int Score;
    }

    public sealed class SharedLevel
    {
        public string UserName;
        public string Md5;
        public string Name;
        public string LevelXml;
        public byte[] Thumbnail;
    }

    public sealed class ScoreStore
    {
        public const int MaxScoresListed = 100;

        private readonly object m_lock = new object();
        private readonly Dictionary<string, string> m_passwords = new Dictionary<string, string>(StringComparer.Ordinal);
        // level -> (user -> best score)
        private readonly Dictionary<string, Dictionary<string, int>> m_scores = new Dictionary<string, Dictionary<string, int>>(StringComparer.Ordinal);
        private readonly Dictionary<string, SharedLevel> m_levelsByMd5 = new Dictionary<string, SharedLevel>(StringComparer.Ordinal);
        private readonly Dictionary<string, SharedLevel> m_levelsByName = new Dictionary<string, SharedLevel>(StringComparer.Ordinal);

        // "success", "taken" or "failure".
        public string CreateUser(string userName, string password)
        {
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
            {
                return "failure";
            }

            lock (m_lock)
            {
                if (m_passwords.ContainsKey(userName))
                {
                    return "taken";
                }
                m_passwords[userName] = password;
                return "success";
            }
        }

        public bool Login(string userName, string password)
        {
            if (userName == null || password == null)
            {
                return false;
            }

            lock (m_lock)
            {
                string stored;
                return m_passwords.TryGetValue(userName, out stored) && stored == password;
            }
        }

        // Keeps the better of the user's old and new score for the level.
        public void PostScore(string level, string userName, int score)
        {
            lock (m_lock)
            {
                Dictionary<string, int> levelScores;
                if (!m_scores.TryGetValue(level, out levelScores))
                {
                    levelScores = new Dictionary<string, int>(StringComparer.Ordinal);
                    m_scores[level] = levelScores;
                }

                int old;
                if (!levelScores.TryGetValue(userName, out old) || score > old)
                {
                    levelScores[userName] = score;
                }
            }
        }

        public int GetHighScore(string level)
        {
            lock (m_lock)
            {
                Dictionary<string, int> levelScores;
                if (level == null || !m_scores.TryGetValue(level, out levelScores) || levelScores.Count == 0)
                {
                    return 0;
                }
                return levelScores.Values.Max();
            }
        }

        // Best first (ties by user name), at most MaxScoresListed entries.
        public List<ScoreEntry> GetScores(string level)
        {
            lock (m_lock)
            {
                Dictionary<string, int> levelScores;
                if (level == null || !m_scores.TryGetValue(level, out levelScores))
                {
                    return new List<ScoreEntry>();
                }
                return levelScores
                    .OrderByDescending(pair => pair.Value)
                    .ThenBy(pair => pair.Key, StringComparer.Ordinal)
                    .Take(MaxScoresListed)
                    .Select(pair => new ScoreEntry { UserName = pair.Key, Score = pair.Value })
                    .ToList();
            }
        }

        public void AddLevel(SharedLevel level)
        {
            lock (m_lock)
            {
                m_levelsByMd5[level.Md5] = level;
                m_levelsByName[level.Name] = level;
            }
        }

        public bool LevelMd5Exists(string md5)
        {
            lock (m_lock)
            {
                return md5 != null && m_levelsByMd5.ContainsKey(md5);
            }
        }

        public bool LevelNameExists(string name)
        {
            lock (m_lock)
            {
                return name != null && m_levelsByName.ContainsKey(name);
            }
        }
    }
}
