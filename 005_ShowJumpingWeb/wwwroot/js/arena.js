// Shows one arena's class and current riders: first by GET, then as the competition hub pushes them.
function arenaLive(username, arenaId) {
    var api = "/api/users/" + encodeURIComponent(username) + "/arenas/" + encodeURIComponent(arenaId);

    function fill(id, rows, fields) {
        var body = document.getElementById(id);
        body.textContent = "";
        (rows || []).forEach(function (row) {
            if (!row) return;
            var tr = body.insertRow();
            fields.forEach(function (f) { tr.insertCell().textContent = row[f] == null ? "" : row[f]; });
        });
    }

    function showRiders(riders) {
        fill("current-riders", riders, ["bib", "rider", "horse", "nation", "faults", "time", "total", "rank"]);
    }

    function showClass(klasse) {
        if (!klasse) return;
        document.getElementById("class-name").textContent = klasse.name || "";
        document.getElementById("class-message").textContent = klasse.message || "";
        fill("results", klasse.recentResultlist && klasse.recentResultlist.entries,
            ["rank", "bib", "rider", "horse", "nation", "faults", "time", "total"]);
        fill("startlist", klasse.recentStartlist && klasse.recentStartlist.entries, ["bib", "rider", "horse", "nation"]);
    }

    function load(path, show) {
        fetch(api + path).then(function (r) { return r.status === 200 ? r.json() : null; }).then(show);
    }

    var connection = new signalR.HubConnectionBuilder().withUrl("/hubs/competition").withAutomaticReconnect().build();
    connection.on("ClassChanged", showClass);
    connection.on("CurrentRidersChanged", showRiders);
    function join() {
        return connection.invoke("JoinArena", username, arenaId).then(function () {
            load("/class", showClass);
            load("/currentriders", showRiders);
        });
    }
    connection.onreconnected(join);
    connection.start().then(join);
}
