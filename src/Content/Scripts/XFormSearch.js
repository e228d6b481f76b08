/*
 * The gadget's client script. The dashboard calls xformSearch.init(e, gadget) once the gadget's Index
 * is in gadget.element; gadget.id is sent with every request and gadget.actionUrl(action) gives the
 * address of a controller action. Handlers sit on the element, so content loaded later is wired too.
 */
var xformSearch = {
    init: function (e, gadget) {
        var element = gadget.element;

        function find(selector) {
            return element.querySelector(selector);
        }

        function status(name) {
            var strings = epi.shell.resource.get('EPiServer.Samples.XFormSearch.Strings') || {};
            find('.xformsearch-status').textContent = name ? strings[name] : '';
        }

        function query(form, extra) {
            var parts = ['gadgetId=' + encodeURIComponent(gadget.id)];
            Array.prototype.forEach.call(form.elements, function (input) {
                if (input.name) {
                    parts.push(encodeURIComponent(input.name) + '=' + encodeURIComponent(input.value));
                }
            });
            return parts.concat(extra || []).join('&');
        }

        function load(url, into, done) {
            var request = new XMLHttpRequest();
            request.open('GET', url);
            request.onload = function () {
                into.innerHTML = request.responseText;
                if (done) done();
            };
            request.send();
        }

        function search(extra) {
            var form = find('.xformsearch-search');
            var url = gadget.actionUrl('SearchFormData') + '?' + query(form, extra);
            var option = form.elements.resultOption.value;
            if (option === 'CreateCsv' || option === 'CreateXml') {
                window.location.href = url;
                return;
            }
            status('searchingFormPosts');
            load(url, find('.xformsearch-results'), status);
        }

        function goToPage(page) {
            var paging = find('.xformsearch-paging');
            var pageCount = parseInt(paging.elements.pageCount.value, 10);
            page = Math.min(Math.max(parseInt(page, 10) || 1, 1), pageCount);
            search(['currentPage=' + page, 'pageCount=' + pageCount,
                'goToPage=' + encodeURIComponent(paging.elements.goToPage.value)]);
        }

        element.addEventListener('change', function (event) {
            if (!event.target.classList.contains('xformsearch-form')) return;
            status('loadingFormDefinition');
            find('.xformsearch-results').innerHTML = '';
            load(gadget.actionUrl('ShowSearchForm') + '?gadgetId=' + encodeURIComponent(gadget.id) +
                '&formId=' + encodeURIComponent(event.target.value), find('.xformsearch-searchform'), status);
        });

        element.addEventListener('submit', function (event) {
            var form = event.target;
            event.preventDefault();
            if (form.classList.contains('xformsearch-search')) {
                search();
            } else if (form.classList.contains('xformsearch-paging')) {
                goToPage(form.elements.goToPage.value);
            } else if (form.classList.contains('xformsearch-settings')) {
                load(gadget.actionUrl('SaveConfiguration') + '?' + query(form), element);
            }
        });

        element.addEventListener('click', function (event) {
            var page = event.target.getAttribute('data-page');
            if (page === null) return;
            event.preventDefault();
            goToPage(page);
        });
    }
};
