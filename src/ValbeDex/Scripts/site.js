// Small helpers of the pages: posting forms, and tables filled from a DataTables endpoint.
var valbedex = {
    // Posts the fields (an object or a form) and gives the answer, parsed when it is JSON.
    post: function (url, data) {
        var body = data instanceof HTMLFormElement ? new URLSearchParams(new FormData(data)) : new URLSearchParams(data || {});
        return fetch(url, { method: 'POST', body: body, credentials: 'same-origin', headers: { 'X-Requested-With': 'XMLHttpRequest' } })
            .then(function (r) { return r.text(); })
            .then(function (text) {
                var value = text;
                try { value = JSON.parse(value); if (typeof value === 'string') value = JSON.parse(value); } catch (e) { }
                return value;
            });
    },
    // A <form class="ajax" action="..."> posts itself and writes the answer into its .result element.
    ajaxForms: function () {
        document.querySelectorAll('form.ajax').forEach(function (form) {
            form.addEventListener('submit', function (e) {
                e.preventDefault();
                valbedex.post(form.action, form).then(function (answer) {
                    var result = form.querySelector('.result');
                    if (result) result.textContent = typeof answer === 'string' ? answer : JSON.stringify(answer);
                    if (form.dataset.next && (!form.dataset.nextWhen || (answer && answer.status === form.dataset.nextWhen))) location.href = form.dataset.next;
                });
            });
        });
    },
    // A <table class="grid" data-url="..."> whose <th data-field="..."> name the columns.
    grid: function (table) {
        var fields = Array.prototype.map.call(table.querySelectorAll('th'), function (th) { return th.dataset.field; });
        var state = { start: 0, length: 10, search: '', order: 0, dir: 'asc' };
        var search = document.createElement('input');
        search.placeholder = 'Search';
        search.onchange = function () { state.search = search.value; state.start = 0; load(); };
        var pager = document.createElement('div');
        table.parentNode.insertBefore(search, table);
        table.parentNode.insertBefore(pager, table.nextSibling);
        table.querySelectorAll('th').forEach(function (th, i) {
            th.onclick = function () { state.dir = state.order === i && state.dir === 'asc' ? 'desc' : 'asc'; state.order = i; load(); };
        });
        function load() {
            var data = { draw: 1, start: state.start, length: state.length, 'search[value]': state.search, 'order[0][column]': state.order, 'order[0][dir]': state.dir };
            fields.forEach(function (f, i) { data['columns[' + i + '][data]'] = f; });
            var extra = table.dataset.filters ? JSON.parse(table.dataset.filters) : {};
            Object.keys(extra).forEach(function (k) { data[k] = extra[k]; });
            valbedex.post(table.dataset.url, data).then(function (answer) {
                var body = table.tBodies[0] || table.appendChild(document.createElement('tbody'));
                body.innerHTML = '';
                (answer.data || []).forEach(function (row) {
                    var tr = body.insertRow();
                    fields.forEach(function (f) { tr.insertCell().textContent = row[f] === undefined || row[f] === null ? '' : row[f]; });
                });
                pager.innerHTML = '';
                var total = answer.recordsFiltered || 0;
                for (var p = 0; p * state.length < total; p++) {
                    var button = document.createElement('button');
                    button.textContent = p + 1;
                    button.onclick = (function (p) { return function () { state.start = p * state.length; load(); }; })(p);
                    pager.appendChild(button);
                }
            });
        }
        load();
    }
};
document.addEventListener('DOMContentLoaded', function () {
    valbedex.ajaxForms();
    document.querySelectorAll('table.grid').forEach(valbedex.grid);
});
