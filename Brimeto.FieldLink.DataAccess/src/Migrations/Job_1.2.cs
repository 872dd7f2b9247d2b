using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Brimeto.FieldLink.DataAccess;

#nullable disable

namespace Brimeto.FieldLink.DataAccess.Migrations
{
    [DbContext(typeof(JobContext))]
    [Migration("20220201074402_Job_1")]
    public partial class Job_1 : Migration
    {
    }
}
