// Stand-in for the event API's ProjectOpportunities controller: tabs, sector summary, the paged and filtered
// project list, countries/sectors for the filters, and a PDF of the projects asked for.
using System;
using System.Collections.Generic;
using System.Linq;
using EventServer.Models;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace EventServer.Endpoints
{
    public static class ProjectOpportunities
    {
        // data.json areas read on each request.
        private class Area
        {
            public List<ProjectTab> Tabs;
            public List<ProjectCountry> Countries;
            public List<ProjectSector> Sectors;
            public List<Project> Projects;
        }

        public static void Map(IEndpointRouteBuilder app)
        {
            var group = app.MapGroup("ProjectOpportunities");

            group.MapPost("GetProjectOpportunitieData", (HttpRequest request, DataStore store, ProjectsInput input) =>
            {
                var user = Marks.Caller(request, store);
                if (user == null)
                    return Results.Unauthorized();
                if (input.EventId != store.Event.EventId)
                    return Results.NotFound();
                var area = Load(store);

                switch (input.CallForDataType)
                {
                    case "tab":
                        return Results.Json(new ProjectsAnswer { TabDetails = Page(area.Tabs, input.PageIndex, input.PageSize) });

                    case "sector_country":
                        return Results.Json(new ProjectsAnswer
                        {
                            countries = area.Countries.OrderBy(c => c.CountryName, StringComparer.OrdinalIgnoreCase).ToList(),
                            Sectors = area.Sectors.OrderBy(s => s.SectorName, StringComparer.OrdinalIgnoreCase).ToList(),
                        });

                    case "list":
                        // Tab [0] is the sector summary, tab [1] the projects list.
                        var tab = area.Tabs.FindIndex(t => t.TabId == input.DataListId);
                        if (tab == 0)
                        {
                            var summary = Summary(area);
                            return Results.Json(new ProjectsAnswer
                            {
                                ProjectSummaryDetails = Page(summary, input.PageIndex, input.PageSize),
                                count = new ProjectCount { SummaryCount = summary.Count },
                            });
                        }
                        if (tab == 1)
                        {
                            var rows = Rows(area, Matching(area, input, user.UserId, store), user, store);
                            return Results.Json(new ProjectsAnswer
                            {
                                ProjectDetail = Page(rows, input.PageIndex, input.PageSize),
                                count = new ProjectCount { DetailCount = rows.Count },
                            });
                        }
                        return Results.Json(new ProjectsAnswer { count = new ProjectCount() });

                    default:
                        return Results.BadRequest();
                }
            });

            // ProjectId: the ids asked for, or "All" then the ids left out of every project matching Country/Sector.
            group.MapPost("GetProjectOpportunitieDetailPdf", (HttpRequest request, DataStore store, ProjectsInput input) =>
            {
                var user = Marks.Caller(request, store);
                if (user == null)
                    return Results.Unauthorized();
                if (input.EventId != store.Event.EventId)
                    return Results.NotFound();
                var area = Load(store);
                var ids = (input.ProjectId ?? new string[0]).Where(x => !string.Equals(x, "All", StringComparison.OrdinalIgnoreCase)).ToList();
                var all = input.ProjectId != null && input.ProjectId.Any(x => string.Equals(x, "All", StringComparison.OrdinalIgnoreCase));
                var chosen = all
                    ? Matching(area, input, user.UserId, store).Where(p => !ids.Contains(p.ProjectId.ToString())).ToList()
                    : Ordered(area, area.Projects.Where(p => ids.Contains(p.ProjectId.ToString()))).ToList();
                if (chosen.Count == 0)
                    return Results.Json("");

                var lines = new List<string>();
                foreach (var row in Rows(area, chosen, user, store))
                {
                    lines.Add(row.RowNumber + ". Project " + row.ProjectId + " - " + row.CountryName);
                    lines.Add("   " + row.ProjectDescription);
                    lines.Add("   Sectors: " + row.projectSectors + "; total value (US$ million): " + row.ProjectValue);
                    lines.Add("   Contact: " + string.Join(", ", new[] { row.ContactPerson, row.Designation, row.CompanyName, row.CompanyAddress }.Where(s => !string.IsNullOrEmpty(s))));
                    lines.Add("   " + string.Join(", ", new[] { row.Phone, row.IsMobileVisible ? row.Mobile : null, row.Email, row.Website }.Where(s => !string.IsNullOrEmpty(s))));
                    lines.Add("");
                }
                var pdf = SimplePdf.Build("Project opportunities - " + store.Event.Name + " (" + chosen.Count + ")", lines);
                return Results.Json(Files.Publish(store, request, "ProjectOpportunities.pdf", pdf));
            });
        }

        private static Area Load(DataStore store)
        {
            lock (store.Sync)
            {
                return new Area
                {
                    Tabs = store.Area<List<ProjectTab>>("ProjectTabs") ?? new List<ProjectTab>(),
                    Countries = store.Area<List<ProjectCountry>>("Countries") ?? new List<ProjectCountry>(),
                    Sectors = store.Area<List<ProjectSector>>("Sectors") ?? new List<ProjectSector>(),
                    Projects = store.Area<List<Project>>("Projects") ?? new List<Project>(),
                };
            }
        }

        // 1-based page; PageSize 0 = everything.
        private static List<T> Page<T>(List<T> items, int pageIndex, int pageSize)
        {
            if (pageSize <= 0)
                return items;
            return items.Skip((Math.Max(pageIndex, 1) - 1) * pageSize).Take(pageSize).ToList();
        }

        private static string CountryName(Area area, int countryId)
        {
            return area.Countries.FirstOrDefault(c => c.CountryId == countryId)?.CountryName ?? "";
        }

        private static List<string> SectorNames(Area area, Project project)
        {
            return project.SectorIds.Select(id => area.Sectors.FirstOrDefault(s => s.SectorId == id)?.SectorName).Where(n => n != null).ToList();
        }

        // By country name, then project id (the app changes the country colour at each country change).
        private static IEnumerable<Project> Ordered(Area area, IEnumerable<Project> projects)
        {
            return projects.OrderBy(p => CountryName(area, p.CountryId), StringComparer.OrdinalIgnoreCase).ThenBy(p => p.ProjectId);
        }

        // Country id, any of the sector names, the contact's RegId, and (IsBookMarked) the user's bookmarks.
        private static List<Project> Matching(Area area, ProjectsInput input, int userId, DataStore store)
        {
            var marks = Marks.For(store);
            var sectors = input.Sector?.Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => s.Trim()).ToList();
            return Ordered(area, area.Projects.Where(p =>
                (input.Country == null || p.CountryId == input.Country)
                && (sectors == null || sectors.Count == 0 || SectorNames(area, p).Any(n => sectors.Contains(n, StringComparer.OrdinalIgnoreCase)))
                && (input.RegId == null || p.RegId == input.RegId)
                && (!input.IsBookMarked || marks.Has(userId, Marks.Project, p.ProjectId)))).ToList();
        }

        private static List<ProjectRow> Rows(Area area, List<Project> projects, User user, DataStore store)
        {
            var marks = Marks.For(store);
            var callerRegId = DelegateDirectory.RegIdOf(store, user);
            return projects.Select((p, i) =>
            {
                // The contact's meeting request state as the delegate list gives it.
                var contact = DelegateDirectory.Find(store, p.RegId);
                var state = contact == null ? (CanSend: false, Text: "") : DelegateDirectory.RequestState(store, callerRegId, contact);
                return new ProjectRow
                {
                    ProjectId = p.ProjectId.ToString(),
                    RowNumber = i + 1,
                    Country = CountryName(area, p.CountryId),
                    CountryName = CountryName(area, p.CountryId),
                    ProjectDescription = p.ProjectDescription,
                    projectSectors = string.Join(", ", SectorNames(area, p)),
                    ProjectValue = p.ProjectValue,
                    IsBookmarked = marks.Has(user.UserId, Marks.Project, p.ProjectId),
                    IsSendedRequest = state.CanSend,
                    IsNotAvailableForMeeting = p.IsNotAvailableForMeeting,
                    RequestText = state.Text,
                    RegId = p.RegId,
                    ContactPerson = p.ContactPerson,
                    Designation = p.Designation,
                    CompanyName = p.CompanyName,
                    CompanyAddress = p.CompanyAddress,
                    Phone = p.Phone,
                    Mobile = p.Mobile,
                    IsMobileVisible = p.IsMobileVisible,
                    Email = p.Email,
                    Website = p.Website,
                };
            }).ToList();
        }

        // One row per sector that has projects: its count and the countries of those projects.
        private static List<ProjectSummaryRow> Summary(Area area)
        {
            return area.Sectors
                .Select(s => new { Sector = s, Projects = area.Projects.Where(p => p.SectorIds.Contains(s.SectorId)).ToList() })
                .Where(x => x.Projects.Count > 0)
                .OrderBy(x => x.Sector.SectorName, StringComparer.OrdinalIgnoreCase)
                .Select(x => new ProjectSummaryRow
                {
                    ProjectSector = x.Sector.SectorName,
                    Count = x.Projects.Count,
                    CountryName = string.Join(", ", x.Projects.Select(p => CountryName(area, p.CountryId)).Distinct().OrderBy(n => n, StringComparer.OrdinalIgnoreCase)),
                    SectorId = x.Sector.SectorId,
                })
                .ToList();
        }
    }
}
