/*
 * Builds one static set of options for a SQLite file named cs.db with lazy-loading proxies, and
 * hands out contexts from a pool created from those options. The static CreateDbContext serves
 * application code. The string[] overload implements the EF Core design-time factory interface
 * that tooling such as migrations uses, and ignores its arguments.
 */
using System.Security.AccessControl;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Zalvetia.Gui.db
{
    public class CsDbFactory : IDesignTimeDbContextFactory<CsDbContext>
    {
        private static readonly PooledDbContextFactory<CsDbContext> _contextFactory;
        private static readonly DbContextOptions<CsDbContext> _options;

        static CsDbFactory()
        {
            // The relative "cs.db" path resolves against the process's current working directory.
            _options = new DbContextOptionsBuilder<CsDbContext>()
                .UseSqlite(@"Data Source=cs.db")
                .UseLazyLoadingProxies()
                .Options;
            // A pooled context is reset and reused after disposal, so each caller should dispose
            // the context it receives.
            _contextFactory = new PooledDbContextFactory<CsDbContext>(_options);
        }

        public static CsDbContext CreateDbContext()
        {
            return _contextFactory.CreateDbContext();
        }

        public CsDbContext CreateDbContext(string[] args)
        {
            return _contextFactory.CreateDbContext();
        }
    }
}
