/*
 * Entity Framework Core context over device, matrix and language tables. Each add or delete helper
 * stages the change and calls SaveChanges at once, returning the number of rows written.
 * UpdateMatrix and UpdateLanguage only save what this context already tracks, so callers must load
 * and modify entities through the same context instance before calling them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore;

namespace Zalvetia.Gui.db
{

    public class CsDbContext : DbContext, ICsDbContext
    {
        /// <summary>
        /// The null! initializers only silence nullable warnings; DbContext assigns these DbSet
        /// properties itself when it is constructed.
        /// </summary>
        public DbSet<DeviceModel> Devices { get; set; } = null!;
        public DbSet<MatrixModel> Matrixs { get; set; } = null!;
        public DbSet<LanguageModel> Languages { get; set; } = null!;

        public CsDbContext(DbContextOptions options) : base(options)
        {
        }

        public int SaveMatrix(MatrixModel matrix)
        {
            Matrixs.Add(matrix);
            return this.SaveChanges();
        }

        public int UpdateMatrix()
        {
            return this.SaveChanges();
        }

        public int DeleteMatrix(MatrixModel matrix)
        {
            Matrixs.Remove(matrix);
            return this.SaveChanges();
        }

        public MatrixModel? GetMatrix(int? id)
        {
            // Returns null when no matrix has this id.
            return Matrixs.FirstOrDefault(m => m.MatrixId == id);
        }

        public MatrixModel GetMatrixByName(string name)
        {
            // Exact name match; returns the first matching matrix, or null when none matches.
            return Matrixs.FirstOrDefault(m => m.MatrixName == name);
        }

        public List<MatrixModel> GetAllMatrixs()
        {
            // Loads every matrix row into memory in one query.
            return Matrixs.ToList();
        }

        public void SaveTs()
        {
            using (System.Transactions.TransactionScope transaction = new System.Transactions.TransactionScope())
            {
                try
                {
                    transaction.Complete();
                }
                catch (Exception)
                {
                }
            }
        }

        public int SaveLanguage(LanguageModel language)
        {
            Languages.Add(language);
            return this.SaveChanges();
        }

        public int UpdateLanguage()
        {
            return this.SaveChanges();
        }

        public LanguageModel GetLanguage(int languageId)
        {
            // Returns null when no language row has this id.
            return Languages.FirstOrDefault(l => l.Id == languageId);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void saveSync()
        {
        }
    }
}
