/*
 * Checks the table reading rules on tables built from inline CSV text, without the Resources
 * folder. It covers the CSV splitter, header handling, typed getters that throw
 * ConfigValidationException, quoted list cells, notification times taken from header names, and
 * contests filtered by their Enabled column.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using WELDAZO.Generic;
using WELDAZO.Generic.Config;
using WELDAZO.Runner.Model.Config;
using Xunit;

namespace Game.Tests.Config
{
    /// <summary>
    /// The reading rules the tables rest on: the CSV form of a spreadsheet export, the header row,
    /// and typed cells that refuse bad text.
    /// </summary>
    public class ConfigTableTests
    {
        /// <summary>
        /// Feeds the string to RunnerConfig.LoadTable as a UTF-8 stream, the same form a resource
        /// file takes.
        /// </summary>
        private static T Table<T>(string csv) where T : class, IConfigTable, new()
        {
            return new RunnerConfig().LoadTable<T>(new StreamReader(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(csv))));
        }

        [Fact]
        public void CsvKeepsQuotedCommasLineBreaksAndQuotesAndSkipsEmptyLines()
        {
            // Traced: "d\r\ne" stays in one quoted cell, the doubled quote becomes a single quote,
            // the blank line is skipped, and "h,," gives two empty trailing cells.
            var rows = CsvUtils.LoadTable(new StringReader("a,\"b,c\",\"d\r\ne\",\"f\"\"g\"\r\n\r\nh,,\n"));

            Assert.Equal(2, rows.Length);
            Assert.Equal(new[] { "a", "b,c", "d\r\ne", "f\"g" }, rows[0]);
            Assert.Equal(new[] { "h", "", "" }, rows[1]);
        }

        [Fact]
        public void TheFirstRowIsTheHeaderAndTypedGettersRefuseBadCells()
        {
            // The header is not counted as a row, so there are 2 rows. ColumnsCount is 4 from the
            // header, even though "Hard" has one cell. "#FF800080" reads as RGBA: FF gives 1, 80
            // gives 128/255, 00 gives 0, and 80 gives alpha 128/255.
            var table = Table<DifficultyConfigTable>("Difficulty,SpeedID,Points,Color\nEasy,2,x,#FF800080\nHard\n");

            Assert.Equal(2, table.RowsCount);
            Assert.Equal(4, table.ColumnsCount);
            Assert.Equal("Points", table.Header[2]);
            Assert.Equal(2, table.GetInt(0, 1));
            Assert.Throws<ConfigValidationException>(() => table.GetInt(0, 2));
            Assert.Equal(new Color(1f, 128 / 255f, 0f, 128 / 255f), table.GetColor(0, 3));
            // Cells missing from the short "Hard" row read as empty, and GetString refuses an
            // empty cell.
            Assert.True(table.CellIsEmpty(1, 1));
            Assert.Throws<ConfigValidationException>(() => table.GetString(1, 1));
            Assert.False(table.Validate());
        }

        [Fact]
        public void QuotedListCellsGiveRanksTheirQuestsAndUniformsTheirParts()
        {
            // "4, 5,6" is one quoted cell; Process splits it into quest ids 4, 5 and 6 despite the
            // space.
            var ranks = Table<RankConfigTable>("Rank,Multiplier,Quests\n1,2,\"4, 5,6\"\n");
            // Quoting keeps the part list and the two colour triples as single cells. The empty
            // Animator and Number cells still validate.
            var parts = Table<UniformPartsConfigTable>(
                "ID,Parts,Material,IconColor,IconDetail,PartColor,Animator,Number\nHome,\"CHA_Body_G,CHA_Name_G\",M,\"255,0,0\",i,\"0,0,255\",,\n");

            ranks.Process();

            Assert.True(ranks.Validate());
            Assert.Equal(new[] { 4, 5, 6 }, ranks.Ranks.Single().questIds);
            Assert.True(parts.Validate());
            Assert.Equal(new[] { "CHA_Body_G", "CHA_Name_G" }, parts.GetString(0, 1).Split(','));
        }

        [Fact]
        public void NotificationFireTimesComeFromTheHeaderAndMarkedCellsPickThem()
        {
            // Header columns after Day are fire times ("10:00", "19:30"), and an "x" under one
            // marks that time's index for the row. Row A is week 1, Monday, index 1 only. Row B's
            // blank week and day read as null, and it has both indexes.
            var table = Table<LocalNotificationsConfigTable>("Key,Week,Day,10:00,19:30\nA,1,Monday,,x\nB,,,x,x\n");

            // Validate is called before Process, and IsInited is true only after Process.
            Assert.True(table.Validate());
            table.Process();

            Assert.True(table.IsInited);
            Assert.Equal(new[] { TimeSpan.FromHours(10), new TimeSpan(19, 30, 0) }, table.DayFireTimes);
            var a = table.First();
            Assert.Equal((byte?)1, a.week);
            Assert.Equal(DayOfWeek.Monday, a.day);
            Assert.Equal(new[] { 1 }, a.timeIndexes);
            var b = table.Last();
            Assert.Null(b.week);
            Assert.Null(b.day);
            Assert.Equal(new[] { 0, 1 }, b.timeIndexes);
        }

        [Fact]
        public void OnlySwitchedOnContestsAreRead()
        {
            const string header = "ID,Enabled,Announce,Start,End,ClaimBy,Title,Annotation,Image,Prize,PrizeKey,Period,P1,P2,P3,P4,P5,P6\n";
            const string dates = "2025-01-01 00:00,2025-01-08 00:00,2025-02-01 00:00,2025-02-08 12:30";
            // The "Off" row has an empty Enabled cell, so ReadContestInfo returns only "On". The
            // fourth date (ClaimBy) becomes TakeRewardBeforeDate, and the Period column gives 60.
            var table = Table<ContestsTable>(header
                + "Off,," + dates + ",T,A,I,M,K,60,a,b,c,d,e,f\n"
                + "On,1," + dates + ",T,A,I,M,K,60,a,b,c,d,e,f\n");

            Assert.True(table.Validate());
            Assert.True(table.IsContestEnabled());
            var contest = table.ReadContestInfo().Single();
            Assert.Equal("On", contest.ID);
            Assert.Equal(new DateTime(2025, 2, 8, 12, 30, 0), contest.TakeRewardBeforeDate);
            Assert.Equal(60, contest.PlayerRatesUpdatePeriod);
        }
    }
}
