using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using SELVARIA.Shared;

namespace SELVARIA.DalroVo.Data
{
    /// <summary>
    /// The visitor log as the reports read it: a row per visitor.
    /// </summary>
    public interface ILoggingService : SELVARIA.Shared.DataService.ILoggingService
    {
        IEnumerable<LogRow> All();
    }

    /// <summary>
    /// Keeps the visitors in a file: one card per number and jurisdiction, LastAccess the time of
    /// the last scan.
    /// </summary>
    public class VisitorLog : ILoggingService
    {
        private readonly string _file;
        private readonly DataContractSerializer _serializer = new DataContractSerializer(typeof(List<Card>));
        private readonly List<Card> _cards;

        public VisitorLog(string file)
        {
            _file = file;
            if (File.Exists(file))
                using (var stream = File.OpenRead(file))
                    _cards = (List<Card>)_serializer.ReadObject(stream);
            else
                _cards = new List<Card>();
        }

        /// <summary>
        /// Adds a visitor, or updates a returning one; a card without comments keeps those logged.
        /// </summary>
        public void Add(Card card)
        {
            var logged = Find(card.Number, card.JurisdictionCode);
            var entry = (Card)card.Clone();
            if (logged != null)
            {
                _cards.Remove(logged);
                entry.Created = logged.Created;
                if (entry.Comments == null)
                    entry.Comments = logged.Comments;
            }
            entry.LastAccess = DateTime.Now;
            _cards.Add(entry);
            Write();
        }

        public void Add(IEnumerable<Card> cards)
        {
            foreach (var card in cards)
                Add(card);
        }

        public Card Find(string number, string jc)
        {
            return _cards.FirstOrDefault(c => c.Number == number && c.JurisdictionCode == jc);
        }

        public void Clear()
        {
            _cards.Clear();
            Write();
        }

        public IEnumerable<LogRow> All()
        {
            return _cards.Select(c => new LogRow
            {
                Number = c.Number,
                Time = c.LastAccess,
                FullName = c.FullName,
                Birthdate = c.Birthdate,
                Age = c.Birthdate.HasValue ? Age(c.Birthdate.Value, c.LastAccess) : (int?)null,
                ExpirationDate = c.ExpirationDate,
                JurisdictionCode = c.JurisdictionCode,
                PostalCode = c.PostalCode,
                City = c.City,
                Address = c.Address,
                Gender = c.Gender,
                Comments = c.Comments,
            }).ToArray();
        }

        /// <summary>Whole years from the birth date to the date given.</summary>
        public static int Age(DateTime birthdate, DateTime at)
        {
            int age = at.Year - birthdate.Year;
            return birthdate.Date > at.Date.AddYears(-age) ? age - 1 : age;
        }

        private void Write()
        {
            using (var stream = File.Create(_file))
                _serializer.WriteObject(stream, _cards);
        }
    }
}
