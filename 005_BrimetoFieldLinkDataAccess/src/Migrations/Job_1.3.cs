using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Brimeto.FieldLink.DataAccess.Migrations
{
    [DbContext(typeof(JobContext))]
    [Migration("20220201074402_Job_1")]
    public partial class Job_1 : Migration
    { 
    }
}
