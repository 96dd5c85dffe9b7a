/*
 * Fetches five tab-separated sheets from remote spreadsheets, parses each into a CSV, and hands
 * them to the Phrases, LevelCrunchParameters, TimeCrunchParameters, ScoringParameters and
 * Difficulties singletons. Load starts all five downloads at once. Each answer ends in a success
 * handler or in CsvLoadFailed; both bump a shared counter and call CheckResult. CheckResult acts
 * only when the counters add up to five. With five successes it applies the parsed tables and
 * calls onSuccess; otherwise LoadFailed loads the bundled defaults and calls onFailure.
 */
using Core;
using System;

namespace Models
{
    public class GameVariablesLoader
    {
        private const string gameVariablesGoogleDocFileId = "YOUR_GAME_VARIABLES_DOC_ID";
        private const string gameVariablesGoogleDocFileFormat = "tsv";
        private const string gameVariablesGoogleDocLevelCrunchGid = "0";
        private const string gameVariablesGoogleDocTimeCrunchGid = "533643754";
        private const string gameVariablesGoogleDocScoringGid = "1149496374";
        private const string gameVariablesGoogleDocDifficultiesGid = "1818973864";

        private const string phrasesGoogleDocFileId = "YOUR_PHRASES_DOC_ID";
        private const string phrasesGoogleDocFileFormat = "tsv";
        private const string phrasesGoogleDocLevelCrunchGid = "0";

        /// <summary>
        /// Must equal the number of Download calls in Load, because CheckResult waits for succeeded
        /// plus failed to reach this value; a mismatch would make it act early or never.
        /// </summary>
        private const int filesToDownload = 5;

        private Action onSuccess;
        private Action onFailure;

        /// <summary>
        /// Shared by all callbacks; their sum tracks how many of the five downloads have answered
        /// so far.
        /// </summary>
        private int succeededDownloads;
        private int failedDownloads;

        /// <summary>
        /// Parsed tables are held here until every download has answered, then applied together in
        /// CheckResult.
        /// </summary>
        private CSV phrasesCsv;
        private CSV levelCrunchCsv;
        private CSV timeCrunchCsv;
        private CSV scoringCsv;
        private CSV difficultiesCsv;

        public void Load(Action onSuccess, Action onFailure)
        {
            this.onSuccess = onSuccess;
            this.onFailure = onFailure;

            // Reset so each Load counts its own five answers from zero.
            succeededDownloads = 0;
            failedDownloads = 0;

            GoogleDocsDownloader downloader = Singleton<GoogleDocsDownloader>.Instance;

            // The phrases sheet comes from its own document; the other four are tabs of the
            // game-variables document, chosen by gid.
            downloader.Download(
                phrasesGoogleDocFileId,
                phrasesGoogleDocFileFormat,
                phrasesGoogleDocLevelCrunchGid,
                PhrasesCsvLoaded,
                CsvLoadFailed
            );

            downloader.Download(
                gameVariablesGoogleDocFileId,
                gameVariablesGoogleDocFileFormat,
                gameVariablesGoogleDocLevelCrunchGid,
                LevelCrunchCsvLoaded,
                CsvLoadFailed
            );

            downloader.Download(
                gameVariablesGoogleDocFileId,
                gameVariablesGoogleDocFileFormat,
                gameVariablesGoogleDocTimeCrunchGid,
                TimeCrunchCsvLoaded,
                CsvLoadFailed
            );

            downloader.Download(
                gameVariablesGoogleDocFileId,
                gameVariablesGoogleDocFileFormat,
                gameVariablesGoogleDocScoringGid,
                ScoringCsvLoaded,
                CsvLoadFailed
            );

            downloader.Download(
                gameVariablesGoogleDocFileId,
                gameVariablesGoogleDocFileFormat,
                gameVariablesGoogleDocDifficultiesGid,
                DifficultiesCsvLoaded,
                CsvLoadFailed
            );
        }

        /// <summary>
        /// Parses with the same numeric arguments and tab separator that Phrases.LoadDefaults uses
        /// for its bundled file. A parse exception is counted as a failed download rather than a
        /// success, so a malformed sheet leads to the defaults path.
        /// </summary>
        private void PhrasesCsvLoaded(string text)
        {
            try
            {
                phrasesCsv = new CSV(text, 5, 1, '\t');
            }
            catch (Exception)
            {
                CsvLoadFailed();
                return;
            }
            succeededDownloads++;
            CheckResult();
        }

        /// <summary>
        /// Same pattern as PhrasesCsvLoaded, with the arguments LevelCrunchParameters.LoadDefaults
        /// uses.
        /// </summary>
        private void LevelCrunchCsvLoaded(string text)
        {
            try
            {
                levelCrunchCsv = new CSV(text, 6, 1, '\t');
            }
            catch (Exception)
            {
                CsvLoadFailed();
                return;
            }
            succeededDownloads++;
            CheckResult();
        }

        /// <summary>
        /// Same pattern, matching the arguments of TimeCrunchParameters.LoadDefaults.
        /// </summary>
        private void TimeCrunchCsvLoaded(string text)
        {
            try
            {
                timeCrunchCsv = new CSV(text, 4, 1, '\t');
            }
            catch (Exception)
            {
                CsvLoadFailed();
                return;
            }
            succeededDownloads++;
            CheckResult();
        }

        /// <summary>
        /// Same pattern, matching the arguments of ScoringParameters.LoadDefaults.
        /// </summary>
        private void ScoringCsvLoaded(string text)
        {
            try
            {
                scoringCsv = new CSV(text, 2, 1, '\t');
            }
            catch (Exception)
            {
                CsvLoadFailed();
                return;
            }
            succeededDownloads++;
            CheckResult();
        }

        private void DifficultiesCsvLoaded(string text)
        {
            try
            {
                difficultiesCsv = new CSV(text, 3, 1, '\t');
            }
            catch (Exception)
            {
                CsvLoadFailed();
                return;
            }
            succeededDownloads++;
            CheckResult();
        }

        /// <summary>
        /// Shared failure path for every download and for parse errors; each call counts one
        /// failure.
        /// </summary>
        private void CsvLoadFailed()
        {
            failedDownloads++;
            CheckResult();
        }

        private void CheckResult()
        {
            // Does nothing until all five have answered, so one early failure does not cut the
            // load short while other downloads are still pending.
            if (succeededDownloads + failedDownloads == filesToDownload)
            {
                if (succeededDownloads == filesToDownload)
                {
                    // If any LoadFrom throws, LoadFailed reloads all five singletons from
                    // defaults. Tables already filled from downloads are overwritten, so remote
                    // and bundled data are not left mixed.
                    try
                    {
                        Singleton<Phrases>.Instance.LoadFrom(phrasesCsv);
                        Singleton<LevelCrunchParameters>.Instance.LoadFrom(levelCrunchCsv);
                        Singleton<TimeCrunchParameters>.Instance.LoadFrom(timeCrunchCsv);
                        Singleton<ScoringParameters>.Instance.LoadFrom(scoringCsv);
                        Singleton<Difficulties>.Instance.LoadFrom(difficultiesCsv);
                    }
                    catch (Exception)
                    {
                        LoadFailed();
                        return;
                    }

                    onSuccess();
                }
                else
                {
                    LoadFailed();
                }
            }
        }

        /// <summary>
        /// Defaults are loaded before onFailure runs, so the callback can rely on usable tables.
        /// </summary>
        private void LoadFailed()
        {
            LoadDefaults();
            onFailure();
        }

        /// <summary>
        /// Public so callers can use the bundled tables without attempting a download; each
        /// singleton reads its own bundled file.
        /// </summary>
        public void LoadDefaults()
        {
            Singleton<Phrases>.Instance.LoadDefaults();
            Singleton<LevelCrunchParameters>.Instance.LoadDefaults();
            Singleton<TimeCrunchParameters>.Instance.LoadDefaults();
            Singleton<ScoringParameters>.Instance.LoadDefaults();
            Singleton<Difficulties>.Instance.LoadDefaults();
        }
    }
}
